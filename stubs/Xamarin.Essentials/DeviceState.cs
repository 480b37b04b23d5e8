// Stand-in for the phone behind Xamarin.Essentials: the state the device reports (network, camera,
// permissions, OS, model, location, data folder, what the camera sees). stubs/Host sets it; the
// defaults are a working phone.
using System;

namespace Xamarin.Essentials
{
    public static class DeviceState
    {
        public static string AppDataDirectory { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
        public static bool CameraPresent { get; set; } = true;
        /// <summary>
        /// Camera, storage and location permissions together, as the user last answered them.
        /// </summary>
        public static bool PermissionsGranted { get; set; } = true;
        public static Version OsVersion { get; set; } = new Version(11, 0);
        public static string Model { get; set; } = "Pixel 5";
        public static string Manufacturer { get; set; } = "Google";
        public static string Name { get; set; } = "Caseta";
        /// <summary>
        /// Null when the phone has no fix.
        /// </summary>
        public static Location Location { get; set; } = new Location(20.5930, -100.3920);
        /// <summary>
        /// Picture file in front of the camera (CameraView.Shutter captures it).
        /// </summary>
        public static string CameraPicture { get; set; }

        /// <summary>
        /// Picture file in front of the scanner; a scanner that decodes it raises its result once and
        /// the picture is taken away.
        /// </summary>
        public static string ScannerPicture
        {
            get => scannerPicture;
            set
            {
                scannerPicture = value;
                ScannerPictureChanged?.Invoke(null, EventArgs.Empty);
            }
        }
        static string scannerPicture;
        public static event EventHandler ScannerPictureChanged;

        /// <summary>
        /// Tells the host of each address opened through Launcher.
        /// </summary>
        public static event EventHandler<string> LinkOpened;

        internal static void OpenLink(string uri)
        {
            LinkOpened?.Invoke(null, uri);
        }
    }
}
