/*
 * Holds three string time-zone ids, all null until set. Nothing here converts them or checks them
 * against each other.
 */
namespace com.ObmeVel.peldenoap.CommonElements.Containers
{
    public class TimeZoneContainer
    {
        public string IANATimeZoneId { get; set; }
        public string WindowsTimeZoneId { get; set; }
        public string ShortTimeZone { get; set; }

        public TimeZoneContainer()
        {
            IANATimeZoneId = null;
            WindowsTimeZoneId = null;
            ShortTimeZone = null;
        }
    }
}
