namespace com.obmevel.fenvimex.Network
{
    /// <summary>
    /// Defines available operations on settings storage.
    /// </summary>
    public interface IApplicationStorage
    {
        /// <summary>
        /// Try to read a setting value.
        /// </summary>
        /// <param name="name">Setting name</param>
        /// <param name="value">Setting value</param>
        /// <returns>True, if setting value could be read, false otherwise.</returns>
        bool TryReadSetting(string name, out object value);

        /// <summary>
        /// Write a setting value. A call to <see cref="Save"/> is required to make
        /// change persistent.
        /// </summary>
        /// <param name="name">Setting name</param>
        /// <param name="value">Setting value</param>
        void WriteSetting(string name, object value);

        /// <summary>
        /// Save performed changes to settings. A call to <see cref="Save"/> is
        /// required to make change persistent.
        /// </summary>
        void Save();
    }
}
