namespace com.ObmeVel.peldenoap.CommonElements.Containers
{
    /// <summary>
    /// One record of string values; the version check reads val1 as the minimum OS version, val2 as
    /// the latest app version and val3 as the store link.
    /// </summary>
    public class GeneralStringsContainer
    {
        public string val1 { get; set; }
        public string val2 { get; set; }
        public string val3 { get; set; }
    }
}
