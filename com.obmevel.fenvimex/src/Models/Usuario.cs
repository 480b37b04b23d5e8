namespace com.obmevel.fenvimex.Models
{
    /// <summary>
    /// Codes and platform names of the start-up version check (ValidationPage).
    /// </summary>
    public class Usuario
    {
        /// <summary>
        /// Results of the mobile version check; the values are the GlobalConstants codes.
        /// </summary>
        public enum ValidateSMSCodeResult
        {
            SessionSendSessionSMSCodeException = 2000,
            MobileVersionNotSupported = 2006,
            MobileVersionUnKnown = 2007,
            LastMobileVersionNotFound = 2008,
            AndroidAppVerNeedsUpdate = 2026,
            AndroidVerNotSupported = 2027
        }

        /// <summary>
        /// Its name is the OSSystem key of the cached version limits.
        /// </summary>
        public enum EnumPlatformType
        {
            ANDROID
        }
    }
}
