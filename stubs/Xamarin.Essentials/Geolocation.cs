// Stand-in for Xamarin.Essentials Geolocation: the phone's location comes from DeviceState; without
// the location permission it throws PermissionException as the real one does.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        /// <summary>
        /// This stub ignores the request's accuracy and timeout and returns DeviceState.Location at
        /// once; the real call waits for a fix from the platform within that timeout.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            cancelToken.ThrowIfCancellationRequested();
            if (!DeviceState.PermissionsGranted)
                throw new PermissionException("LocationWhenInUse permission was not granted: Denied");
            return Task.FromResult(DeviceState.Location);
        }
    }

    public enum GeolocationAccuracy
    {
        Default
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; }
        public TimeSpan Timeout { get; }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message)
        {
        }
    }
}
