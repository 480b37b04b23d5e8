/*
 * Pairs two string keys with a DeviceInstallation. With no constructor, all three start null.
 */
namespace com.ObmeVel.peldenoap.CommonElements.Containers
{
    public class PushRegisterDeviceContainer
    {
        public string ClaveCasa { get; set; }
        public string ClaveFracc { get; set; }
        public DeviceInstallation Device { get; set; }
    }
}
