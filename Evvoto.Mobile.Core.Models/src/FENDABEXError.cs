namespace Evvoto.Mobile.Core.Models
{
    /// <summary>
    /// Error from FENDABEX authentication or from an API call.
    /// </summary>
    public class FENDABEXError
    {
        /// <summary>
        /// Error code provided by FENDABEX authentication
        /// </summary>
        /// <value>The code.</value>
        public string code { get; set; }
        /// <summary>
        /// The error message provided by the FENDABEX authentication
        /// </summary>
        /// <value>The message.</value>
        public string message { get; set; }
        /// <summary>
        /// Gets or sets the status code.
        /// </summary>
        /// <remarks>
        /// This shouldn't be de-serialized in a FENDABEX authentication error.
        /// It is set in an API call.
        /// </remarks>
        /// <value>The status code.</value>
        public int statusCode { get; set; } = 200;
    }
}
