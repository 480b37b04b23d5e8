namespace com.obmevel.fenvimex.Network
{
    /// <summary>
    /// Defines a platform providing utility, platform-dependent functionality.
    /// </summary>
    public interface IPlatform
    {
        /// <summary>
        /// Get an application storage instance to read or write platform-dependent settings.
        /// </summary>
        IApplicationStorage ApplicationStorage { get; }

        /// <summary>
        /// Gets information about the operating system the app/code is currently running.
        /// </summary>
        IPlatformInformation PlatformInformation { get; }

        /// <summary>
        /// Gets information about the push utility.
        /// </summary>
        IPushUtility PushUtility { get; }

        /// <summary>
        /// Get an application storage with a given name.
        /// </summary>
        /// <param name="name">Name of the application storage</param>
        /// <returns>Application storage instance</returns>
        IApplicationStorage GetNamedApplicationStorage(string name);
    }
}
