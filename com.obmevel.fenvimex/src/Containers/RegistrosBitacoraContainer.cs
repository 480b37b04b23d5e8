/*
 * Holds one access-log entry for display: visitor, vehicle, parking and property details as
 * strings, plus colors, font icons and Bln flags a view can bind to. It has no logic; every value
 * is set from outside, and the empty constructor leaves strings null, flags false and colors at
 * their default values.
 */
using Xamarin.Forms;


namespace com.obmevel.fenvimex.Containers
{
    public class RegistrosBitacoraContainer
    {
        public string ID { get; set; }
        public string QR { get; set; }
        public string DetallesAdicionales { get; set; }
        public string NombreVisita { get; set; }
        public string FechaAcceso { get; set; }
        public string HoraAcceso { get; set; }
        public string TipoVisitante { get; set; }
        public string TipoAcceso { get; set; }
        public string ModoRegistro { get; set; }
        public string Placa { get; set; }
        /// <summary>
        /// A string, unlike the ColorLetra properties, which use the Xamarin.Forms Color type.
        /// </summary>
        public string Color { get; set; }
        public string Marca { get; set; }
        public string NumTarjeton { get; set; }
        public string NumCajon { get; set; }
        public string Propiedades { get; set; }
        public string UsoHorario { get; set; }
        public string ClaveFraccionamiento { get; set; }
        public string CodigoFotografias { get; set; }
        public Color ColorLetraTipoVistante { get; set; }
        public Color ColorLetraTipoModoAcceso { get; set; }
        public FontImageSource ImgTipoAcceso { get; set; }
        public FontImageSource ImgModoAcceso { get; set; }
        public bool BlnMostrarPlaca { get; set; }
        public bool BlnMostrarMarca { get; set; }
        public bool BlnMostrarColor { get; set; }
        public bool BlnMostrarCajon { get; set; }
        public bool BlnMostrarTarjeton { get; set; }
        public string TipoAccesoVisitante { get; set; }
        public string NombreGuardia{ get; set; }
        public string CodTipoVisitante { get; set; }
        public bool NoRegistros { get; set; }

        public RegistrosBitacoraContainer()
        {
        }
    }
}
