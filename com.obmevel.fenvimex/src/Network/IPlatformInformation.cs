namespace com.obmevel.fenvimex.Network
{
    /// <summary>
    /// Interface with Platform Information methods.
    /// </summary>
    public interface IPlatformInformation
    {
        /// <summary>
        /// Gets the architectures of the operating system the app/code is currently running on
        /// (e.g. x64, x86, ...).
        /// </summary>
        string OperatingSystemArchitecture { get; }

        /// <summary>
        /// Gets the name of the operating system the app/code is currently running on (e.g. Windows, iOS, ...)
        /// </summary>
        string OperatingSystemName { get; }

        /// <summary>
        /// Gets the version of the operating system the app/code is currently running on.
        /// </summary>
        string OperatingSystemVersion { get; }

        /// <summary>
        /// Indicates whether the app/code is currently running within an emulator.
        /// </summary>
        bool IsEmulator { get; }

        /// <summary>
        /// Held as text like OperatingSystemVersion. Parse it before comparing, because as strings
        /// "10" sorts before "9".
        /// </summary>
        string Version { get; }
    }
}
