/*
 * Decides whether the installed build is older than the minimum version the server requires. It
 * fetches a JSON version string, deserialises it, and compares it as an integer with the app's
 * current build number. Any failure is reported to the crash service and treated as meaning no
 * update is needed.
 */
using System;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features.Start;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;
using Xamarin.Essentials;

namespace Evvoto.Mobile.Core.Services.Update
{
    public class UpdateService : IUpdateService
    {
        private readonly IFeatureCheckAppVersion _featureCheckAppVersion;
        private readonly IAppCenterService _appCenterService;

        public UpdateService(IFeatureCheckAppVersion featureCheckAppVersion = null, IAppCenterService appCenterService = null)
        {
            _featureCheckAppVersion = featureCheckAppVersion ?? Locator.Current.GetService<IFeatureCheckAppVersion>();
            _appCenterService = appCenterService ?? Locator.Current.GetService<IAppCenterService>();
        }

        public async Task<bool> ForcedUpdateRequired()
        {
            try
            {
                var responseString = await _featureCheckAppVersion.GetRequiredVersion();
                var result = JsonConvert.DeserializeObject<ApiAppVersion>(responseString);

                var build = VersionTracking.CurrentBuild;

                // A value that fails to parse becomes 0. For example, a version of "1.2" gives 0,
                // so 0 > build is false and no forced update is required.
                int.TryParse(result.Version, out int versionResult);
                int.TryParse(build, out int buildResult);

                // Example: a required version "42" and a current build "40" give 42 > 40, which is
                // true.
                return versionResult > buildResult;
            }
            catch (Exception e)
            {
                // A failed fetch or malformed JSON is reported here and never blocks the user.
                _appCenterService.GenerateReport(e);
                return false;
            }
        }
    }
}
