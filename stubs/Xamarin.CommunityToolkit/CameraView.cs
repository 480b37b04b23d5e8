// Stand-in for Xamarin.CommunityToolkit's CameraView: the camera sees the picture file that the host
// names (Xamarin.Essentials.DeviceState.CameraPicture); Shutter captures it.
using System;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum CameraCaptureMode
    {
        Photo
    }

    public enum CameraFlashMode
    {
        Off,
        On
    }

    public enum CameraOptions
    {
        Rear,
        Front
    }

    public class MediaCapturedEventArgs : EventArgs
    {
        public MediaCapturedEventArgs(byte[] imageData, double rotation)
        {
            ImageData = imageData;
            Rotation = rotation;
        }

        public byte[] ImageData { get; }

        /// <summary>
        /// Degrees the picture must be turned to stand upright; the host's pictures already do.
        /// </summary>
        public double Rotation { get; }
    }

    public class CameraView : View
    {
        public CameraCaptureMode CaptureMode { get; set; }
        public CameraFlashMode FlashMode { get; set; }
        public CameraOptions CameraOptions { get; set; }

        public event EventHandler<MediaCapturedEventArgs> MediaCaptured;

        /// <summary>
        /// Captures what the camera sees and raises MediaCaptured on the main thread, as the real view
        /// does once the picture is taken. Nothing is raised when the phone has no camera or the
        /// camera sees nothing.
        /// </summary>
        public void Shutter()
        {
            string picture = DeviceState.CameraPicture;
            if (!DeviceState.CameraPresent || string.IsNullOrEmpty(picture) || !File.Exists(picture))
                return;
            var args = new MediaCapturedEventArgs(File.ReadAllBytes(picture), 0);
            Device.BeginInvokeOnMainThread(() => MediaCaptured?.Invoke(this, args));
        }
    }
}
