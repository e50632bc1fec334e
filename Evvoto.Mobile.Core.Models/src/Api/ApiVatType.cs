namespace Evvoto.Mobile.Core.Models.Api
{
    public class ApiVatType
    {
        public int vatTypeId { get; set; }
        public string description { get; set; }
    }
}
