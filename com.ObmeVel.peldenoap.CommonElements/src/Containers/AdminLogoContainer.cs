/*
 * Carries a logo id with its validity dates. Start defaults to MaxValue and end to MinValue, so
 * until both are set, a test start <= d <= end fails for every d. FechaRenovacion starts at
 * MinValue.
 */
using System;

namespace com.ObmeVel.peldenoap.CommonElements.Containers
{
    public class AdminLogoContainer
    {
        public DateTime FechaRenovacion { get; set; }
        public string NombreFraccionamiento { get; set; }
        public string IdLogo { get; set; }
        public DateTime FechaInicio { get; set; }
        public DateTime FechaFin { get; set; }

        public AdminLogoContainer()
        {
            NombreFraccionamiento = null;
            IdLogo = null;
            FechaInicio = DateTime.MaxValue;
            FechaFin = DateTime.MinValue;
            FechaRenovacion = DateTime.MinValue;

        }
    }
}
