/*
 * Starts App Center with Analytics and Crashes and keeps the device name, OS version and app
 * version passed to Init. Each analytics log gets these values before it is tracked as an event,
 * and exceptions go to Crashes with optional properties. Init must run first, or the stored values
 * are still null and App Center has not been started.
 */
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using System;
using System.Collections.Generic;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Evvoto.Mobile.Core.Services
{
    public class AppCenterService : IAppCenterService
    {
        #region Properties
        /// <summary>
        /// Device name. IE: Samsung S10
        /// </summary>
        private string DeviceName { get; set; }

        /// <summary>
        /// Device Operating System version. IE: iOS 13.4.1
        /// </summary>
        private string DeviceOsVersion { get; set; }

        /// <summary>
        /// App version. IE: 3.3.11
        /// </summary>
        private string AppVersion { get; set; }
        #endregion

        #region Init / Setup
        public IAppCenterService Init(string deviceName, string deviceOsVersion, string appVersion, string android, string iOS)
        {
            DeviceName = deviceName;
            DeviceOsVersion = deviceOsVersion;
            AppVersion = appVersion;

            // Both platform secrets go into one "android=...;ios=..." string, so App Center uses
            // the key for the platform it runs on. Returning this lets callers chain Init.
            AppCenter.Start($"android={android};ios={iOS}", typeof(Analytics), typeof(Crashes));
            return this;
        }
        #endregion

        #region Monitor Methods
        public void GenerateReport(AppCenterLogModel logModel)
        {
            //# Populate the common AppInfo that we use in here
            logModel.AppVersion(AppVersion)
                .DeviceInfo(DeviceName, DeviceOsVersion)
                .Send(() =>
                {
                    // Tracks the log as an Analytics event, reading Name and Properties when the
                    // callback runs.
                    Analytics.TrackEvent(logModel.Name, logModel.Properties);
                });
        }

        public void GenerateReport(Exception exception, Dictionary<string, string> properties = null)
        {
            // Properties defaults to null and is passed as is, so this records a handled error.
            Crashes.TrackError(exception, properties);
        }
        #endregion
    }
}
