// Stand-in for Xamarin.Essentials MediaPicker: capture is supported when the phone has a camera
// (DeviceState.CameraPresent).
namespace Xamarin.Essentials
{
    public static class MediaPicker
    {
        public static bool IsCaptureSupported => DeviceState.CameraPresent;
    }
}
