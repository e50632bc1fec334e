namespace Evvoto.Mobile.Core.Models.Api
{
    /// <summary>
    /// Points a basket would earn.
    /// </summary>
    public class ApiPointsEnquiry
    {
        public int pointsEarned { get; set; }
    }
}
