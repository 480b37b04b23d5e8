namespace com.ObmeVel.peldenoap.CommonElements.Containers
{
    /// <summary>
    /// A device's push installation, carried by PushRegisterDeviceContainer.
    /// </summary>
    public class DeviceInstallation
    {
    }
}
