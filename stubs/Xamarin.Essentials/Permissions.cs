// Stand-in for Xamarin.Essentials Permissions: the phone answers with the user's choice held in
// DeviceState.PermissionsGranted (a request does not change it; the user changes it in the settings).
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    public static class Permissions
    {
        public class Camera
        {
        }

        public class StorageWrite
        {
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() =>
            Task.FromResult(DeviceState.PermissionsGranted ? PermissionStatus.Granted : PermissionStatus.Denied);

        public static Task<PermissionStatus> RequestAsync<TPermission>() => CheckStatusAsync<TPermission>();
    }
}
