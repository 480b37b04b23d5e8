// Stand-in for the phone: the state of the device the host plays (see HostPlatform.Init). The defaults
// are a working phone.
using System;
using Xamarin.Essentials;

namespace fenvimex.Host
{
    public class DeviceOptions
    {
        public bool NoNetwork { get; set; }
        public bool NoCamera { get; set; }
        /// <summary>
        /// Camera, storage and location permissions denied (the user can grant them later, see
        /// HostPlatform.GrantPermissions).
        /// </summary>
        public bool PermissionsDenied { get; set; }
        public Version OsVersion { get; set; } = new Version(11, 0);
        public string Model { get; set; } = "Pixel 5";
        /// <summary>
        /// Null: the phone gets no fix.
        /// </summary>
        public Location Location { get; set; } = new Location(20.5930, -100.3920);
        /// <summary>
        /// Picture file in front of the camera (taking a photo captures it).
        /// </summary>
        public string CameraPicture { get; set; }
        /// <summary>
        /// Picture file in front of the scanner (a scanner that runs decodes it once).
        /// </summary>
        public string ScannerPicture { get; set; }
    }
}
