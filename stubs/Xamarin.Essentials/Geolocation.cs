// Stand-in for Xamarin.Essentials Geolocation and Location (not usable here): only the members RENBEMEX calls.
// This machine has no GPS: both position requests answer null. Location.CalculateDistance is real
// (great-circle distance by the haversine formula on a spherical Earth).
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy
    {
        Medium
    }

    public enum DistanceUnits
    {
        Miles
    }

    public class GeolocationRequest
    {
        /// <summary>
        /// With no GPS there is nothing for the accuracy or timeout to steer, so they are not kept.
        /// </summary>
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
        }
    }

    public static class Geolocation
    {
        /// <summary>
        /// Null: no position has ever been fixed here.
        /// </summary>
        public static Task<Location> GetLastKnownLocationAsync()
        {
            return Task.FromResult<Location>(null);
        }

        /// <summary>
        /// Null: there is no GPS. A cancelled token throws OperationCanceledException first.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            cancelToken.ThrowIfCancellationRequested();
            return Task.FromResult<Location>(null);
        }
    }

    public class Location
    {
        private const double EarthRadiusMiles = 3958.7613;

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public static double CalculateDistance(Location locationStart, Location locationEnd, DistanceUnits units)
        {
            if (locationStart == null)
            {
                throw new ArgumentNullException(nameof(locationStart));
            }

            if (locationEnd == null)
            {
                throw new ArgumentNullException(nameof(locationEnd));
            }

            var lat1 = ToRadians(locationStart.Latitude);
            var lat2 = ToRadians(locationEnd.Latitude);
            var dLat = lat2 - lat1;
            var dLon = ToRadians(locationEnd.Longitude - locationStart.Longitude);

            var h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                    + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            var angle = 2 * Math.Asin(Math.Min(1, Math.Sqrt(h)));

            // DistanceUnits has Miles only, the one unit RENBEMEX asks for.
            return angle * EarthRadiusMiles;
        }

        private static double ToRadians(double degrees) => degrees * Math.PI / 180;
    }

    /// <summary>
    /// Caught by RENBEMEX around position requests; never thrown here.
    /// </summary>
    public class FeatureNotSupportedException : Exception
    {
    }

    /// <summary>
    /// Caught by RENBEMEX around position requests; never thrown here.
    /// </summary>
    public class FeatureNotEnabledException : Exception
    {
    }

    /// <summary>
    /// Caught by RENBEMEX around position requests; never thrown here.
    /// </summary>
    public class PermissionException : Exception
    {
    }
}
