/*
 * Maps a SQLite table with one row per ClaveFraccionamiento, holding its name, Logo string and
 * RefreshUTCTime.
 */
using System;
using SQLite;

namespace com.obmevel.fenvimex.Containers.DB
{
    public class FraccionamientosTableDB
    {
        [PrimaryKey]
        public string ClaveFraccionamiento { get; set; }
        public string NombreFraccionamiento { get; set; }
        public DateTime RefreshUTCTime { get; set; }
        public string Logo { get; set; }
    }
}
