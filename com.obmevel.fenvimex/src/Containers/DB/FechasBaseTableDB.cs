/*
 * Maps a SQLite table keyed by ClaveFraccionamiento, storing FechaBase and ShortTimeZone as
 * strings.
 */
using SQLite;

namespace com.obmevel.fenvimex.Containers.DB
{
    public class FechasBaseTableDB
    {
        [PrimaryKey]
        public string ClaveFraccionamiento { get; set; }
        public string FechaBase { get; set; }
        public string ShortTimeZone { get; set; }
    }
}
