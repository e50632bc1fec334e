/*
 * Feedback body: an integer feedback type id and free text, serialised as feedbackTypeId and body.
 */
namespace Evvoto.Chupacabra.Models.Request
{
    public class PostFeedback
    {
        [Newtonsoft.Json.JsonProperty("feedbackTypeId")]
        public int FeedbackTypeId { get; set; }

        [Newtonsoft.Json.JsonProperty("body")]
        public string Body { get; set; }
    }
}
