namespace Evvoto.Mobile.Core.Models.Api
{
    /// <summary>
    /// Product group available at a given time; groupId matches a menuCategoryId.
    /// </summary>
    public class ApiProductGroup
    {
        public int groupId { get; set; }
    }
}
