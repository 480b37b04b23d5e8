/*
 * Pairs a string val1 with a byte array val2 and a date. Both values start null, and
 * FechaRenovacion starts at DateTime.MaxValue.
 */
using System;

namespace com.ObmeVel.peldenoap.CommonElements.Containers
{
    public class GeneralBinaryContainer
    {
        public DateTime FechaRenovacion { get; set; }
        public string val1 { get; set; }
        public byte[] val2 { get; set; }


        public GeneralBinaryContainer()
        {
            FechaRenovacion = DateTime.MaxValue;
            val1 = null;
            val2 = null;
        }
    }
}
