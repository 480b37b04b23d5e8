/*
 * Gathers string keys and names, a date range stored both as local and as UTC values, three enum
 * choices, a token, a day count and a reported UTC time. The constructor puts every field into a
 * recognisable unset state.
 */
namespace com.ObmeVel.peldenoap.CommonElements.Containers
{
    using Enums;
    using System;

    public class QRVisitaLocalContainerInput
    {

        public string ClaveFracc { get; set; }
        public string ClaveCasa { get; set; }
        public string NombreCasa { get; set; }
        public string NombreFraccionamiento { get; set; }
        public string NombreVisitante { get; set; }
        
        /// <summary>
        /// Local and UTC bounds are separate properties. Nothing here derives one pair from the
        /// other or checks that they agree.
        /// </summary>
        public DateTime DtDesde { get; set; }
        public DateTime DtHasta { get; set; }

        public DateTime DtDesdeUTC { get; set; }
        public DateTime DtHastaUTC { get; set; }

        public bool MandarNotificaciones { get; set; }
        public TipoVisitanteEnum TipoVisitante { get; set; }
        public TipoAccesoVisitanteEnum TipoAccesoVisitante { get; set; }
        public TipoNumeroAccesos NumeroAccesos { get; set; }
        public string Token { get; set; }
        public int DiasAcceso { get; set; }
        public DateTime HoraActualMovilUTC { get; set; }

        public QRVisitaLocalContainerInput()
        {
            Token = null;
            ClaveFracc = null;
            ClaveCasa = null;
            NombreCasa = null;
            NombreFraccionamiento = null;
            NombreVisitante = null;
            MandarNotificaciones = false;
            DtDesde = DateTime.MinValue;
            DtHasta = DateTime.MinValue;
            DtDesdeUTC = DateTime.MinValue;
            DtHastaUTC = DateTime.MinValue;
            HoraActualMovilUTC = DateTime.MinValue;
            // Each NINGUNO is 0, so these lines match the enums' default values.
            TipoVisitante = TipoVisitanteEnum.NINGUNO;
            TipoAccesoVisitante = TipoAccesoVisitanteEnum.NINGUNO;
            NumeroAccesos = TipoNumeroAccesos.NINGUNO;
            // Set to -1 rather than 0, so a zero day count stays distinguishable from an unset
            // one.
            DiasAcceso = -1;
        }
    }
}
