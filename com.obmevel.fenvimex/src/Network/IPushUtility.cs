namespace com.obmevel.fenvimex.Network
{
    /// <summary>
    /// Provides general push utility equal methods
    /// </summary>
    public interface IPushUtility
    {
        /// <summary>
        /// Gets the name of this service, which will act as a platform identifier;
        /// </summary>
        /// <returns></returns>
        string GetPlatform();
    }
}
