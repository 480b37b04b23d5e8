/*
 * Maps one SQLite row per OSSystem, holding app version, minimum OS version, store link and
 * refresh time.
 */
using System;
using SQLite;

namespace com.obmevel.fenvimex.Containers.DB
{
    public class AppVersionTableDB
    {
        [PrimaryKey]
        public string OSSystem { get; set; }
        public string AppVersion { get; set; }
        public string MinOsVersion { get; set; }
        public string LinkStore { get; set; }
        public DateTime RefreshUTCTime { get; set; }
    }
}
