/*
 * Builds a string dictionary that describes one log event. The constructor records a truncated
 * message, the severity name and any non-blank source, exception type and description. DeviceInfo
 * and AppVersion each add one more entry and return the same instance, so they can be chained.
 * Send only runs the given action, so the caller's delegate decides what is done with the model.
 */
using System;
using System.Collections.Generic;

namespace Evvoto.Mobile.Core.Models
{
    public class AppCenterLogModel
    {
        public Severity Severity
        {
            get; set;
        }
        public Dictionary<string, string> Properties
        {
            get; set;
        }
        /// <summary>
        /// Info yields lower-case info, Warning and Error are capitalised, and any other value
        /// yields an empty string.
        /// </summary>
        public string Name
        {
            get {
                switch (this.Severity)
                {
                    case Severity.Info:
                        return "info";
                    case Severity.Warning:
                        return "Warning";
                    case Severity.Error:
                        return "Error";
                    default:
                        return "";
                }
            }
        }

        public AppCenterLogModel(Severity severity, string message , string source="" ,string exceptionType="", string description="")
        {
            Properties = new Dictionary<string, string>();
            this.Severity = severity;
            // Messages over 64 characters are cut to their first 64, so a 100-character message
            // keeps 64; message must not be null, as its Length is read.
            if(message.Length > 64)
            {
                message = message.Substring(0, 64);
            }
            Properties.Add("Message: ", message);
            // Severity must be assigned before this line, since Name reads it.
            Properties.Add("Severity: ", Name);
            if (!string.IsNullOrWhiteSpace(source))
            {
                Properties.Add("Source: ", source);
            }
            if (!string.IsNullOrWhiteSpace(exceptionType))
            {
                Properties.Add("Exception type: ", exceptionType);
            }
            if (!string.IsNullOrWhiteSpace(description))
            {
                Properties.Add("Additional description: ", description);
            }
        }

        /// <summary>
        /// Each key can be added only once, because Dictionary.Add throws on a repeated key.
        /// </summary>
        public AppCenterLogModel DeviceInfo(string deviceName, string deviceOsVersion)
        {
            Properties.Add("Device Infos:", "Type : "+deviceName+", OS version : "+deviceOsVersion);
            return this;
        }

        public AppCenterLogModel AppVersion(string appVersion)
        {
            Properties.Add("App version: ", appVersion);
            return this;
        }

        /// <summary>
        /// Leaves Properties null, so it must be assigned before DeviceInfo or AppVersion is
        /// called.
        /// </summary>
        public AppCenterLogModel()
        {
        }

        public void Send(Action send)
        {
            send.Invoke();
        }
    }
}
