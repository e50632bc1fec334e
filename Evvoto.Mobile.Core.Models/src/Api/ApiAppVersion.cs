using Newtonsoft.Json;
using System;

namespace Evvoto.Mobile.Core.Models.Api
{
    /// <summary>
    /// Api app version
    /// </summary>
    public class ApiAppVersion
    {
        /// <summary>
        /// Gets the version
        /// </summary>
        /// <value>The version.</value>
        [JsonProperty("version")]
        public string Version { get; set; }
        /// <summary>
        /// Gets the FENDABEX error.
        /// </summary>
        /// <value>The error.</value>
        public FENDABEXError Error { get; set; } = new FENDABEXError();
    }
}
