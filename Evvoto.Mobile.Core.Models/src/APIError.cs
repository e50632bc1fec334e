namespace Evvoto.Mobile.Core.Models
{
    /// <summary>
    /// Error body returned by the API, with a code and a message.
    /// </summary>
    public class APIError
    {
        /// <summary>
        /// Error code provided by API
        /// </summary>
        /// <value>The code.</value>
        public string code { get; set; }

        /// <summary>
        /// The error message provided by the API
        /// </summary>
        /// <value>The message.</value>
        public string message { get; set; }
    }
}
