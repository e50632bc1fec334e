/*
 * Provides the device position and the location permission check. GetLocation uses the last known
 * fix if one exists, because that is fast. Otherwise it asks for a fresh medium-accuracy fix,
 * using the base class token so that losing connectivity cancels the request. The results are
 * published as reactive properties. Every failure is swallowed, so callers must read the
 * properties afterwards and cannot rely on them having changed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Services.Base;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Essentials;

namespace Evvoto.Mobile.Core.Services.User
{
    public class UserLocationService : CancellableService, IUserLocationService
    {
        [Reactive] public string Location { get; set; }
        [Reactive] public double Latitude { get; set; }
        [Reactive] public double Longitude { get; set; }
        /// <summary>
        /// Set together with Latitude and Longitude on each successful fetch.
        /// </summary>
        [Reactive] public Location CurrentLocation { get; set; }

        public UserLocationService()
        {
        }
        
        public async Task GetLocation()
        {
            try
            {
                var location = await Geolocation.GetLastKnownLocationAsync();

                if (location != null)
                {
                    Latitude = location.Latitude;
                    Longitude = location.Longitude;
                    CurrentLocation = location;
                    return;
                }

                // Waits at most 10 seconds for a fix.
                var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
                // The token is read at call time, so it belongs to whichever source is current
                // after the latest connectivity change.
                var loc2 = await Geolocation.GetLocationAsync(request,CancellationToken.Token);
                Latitude = loc2.Latitude;
                Longitude = loc2.Longitude;
                // Failures, including cancellation and missing permission, fall into the empty
                // handlers below and leave the previous values in place.
                CurrentLocation = loc2;
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (FeatureNotEnabledException)
            {
            }
            catch (PermissionException)
            {
            }
            catch (Exception)
            {
            }
        }

        public async Task<bool> GetPermissions()
        {
            var locationAccess = await CheckAndRequestPermissionAsync(new Permissions.LocationWhenInUse());

            return locationAccess == PermissionStatus.Granted;
        }

        /// <summary>
        /// Prompts the user only when the permission is not already granted, and returns the final
        /// status, which may still be denied.
        /// </summary>
        public async Task<PermissionStatus> CheckAndRequestPermissionAsync<T>(T permission) where T : Permissions.BasePermission
        {
            var status = await permission.CheckStatusAsync();
            if (status != PermissionStatus.Granted)
                status = await permission.RequestAsync();

            return status;
        }
    }
}
