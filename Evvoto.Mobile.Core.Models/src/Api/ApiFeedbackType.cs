namespace Evvoto.Mobile.Core.Models.Api
{
    public class ApiFeedbackType
    {
        public int feedbackTypeId { get; set; }
        public string subject { get; set; }
    }
}
