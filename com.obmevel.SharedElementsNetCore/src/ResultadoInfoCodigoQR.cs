/*
 * Describes the result of looking up a QR code. It combines RespuestaBasica's error code, message
 * and ETag with IResultadoInfoBase's image arrays and a release method. The visitor, vehicle,
 * guard and access fields share names with AccesoManualContainer, but they are declared again
 * here, because C# allows only one base class and this one already derives from RespuestaBasica.
 * The validity window is split into local date strings, each with a short and a long time-zone
 * string. The caller fills in the fields and can later call BorrarMemoriaImagenes to drop the
 * photo data.
 */
namespace com.obmevel.SharedElementsNetCore.Containers
{
    public class ResultadoInfoCodigoQR : RespuestaBasica, IResultadoInfoBase
    {

        public string QR { get; set; }
        public string QREnc { get; set; }
        public string ClaveFracc { get; set; }
        public string NombreFraccionamiento { get; set; }
        public string ClaveCasaAutor { get; set; }
        public string NombreCasaAutor { get; set; }
        /// <summary>
        /// Each end of the validity window has three strings: the local date, a short time-zone
        /// text and a long time-zone text.
        /// </summary>
        public string StrValidoDesdeFechaLocal { get; set; }
        public string StrValidoDesdeStrTimeZoneLocal { get; set; }
        public string StrValidoDesdeLargeStrTimeZoneLocal { get; set; }
        public string StrValidoHastaFechaLocal { get; set; }
        public string StrValidoHastaStrTimeZoneLocal { get; set; }
        public string StrValidoHastaLargeStrTimeZoneLocal { get; set; }
        public string NombreDescripcion { get; set; }
        public string CodTipoVisitante { get; set; }
        public string StrTipoVisitante { get; set; }
        public string StrTipoAccesoVisitante { get; set; }
        public string Estatus { get; set; }
        public bool NotificarAcceso { get; set; }
        public int DiasAcceso { get; set; }
        /// <summary>
        /// ZipFilePhotos is not part of IResultadoInfoBase, but BorrarMemoriaImagenes clears it
        /// along with the three interface arrays.
        /// </summary>
        public byte[] ZipFilePhotos { get; set; }
        public byte[] ResizedImageArrayCredencialPeatonal { get; set; }
        public byte[] ResizedImageArrayCredencialVehiculo { get; set; }
        public byte[] ResizedImageArrayPlacas { get; set; }
        public string DetallesAdicionales { get; set; }
        public string Placas { get; set; }
        public string MarcaVehiculo { get; set; }
        public string ColorVehiculo { get; set; }
        public string NumTarjeton { get; set; }
        public string NumCajon { get; set; }
        public string IDGuardia { get; set; }
        public string NombreGuardia { get; set; }
        public string FechaAccesoUTC { get; set; }
        public string TipoAccesoVisitante { get; set; }

        /// <summary>
        /// The base constructor runs first and sets ETag to "X".
        /// </summary>
        public ResultadoInfoCodigoQR()            
        {
            NotificarAcceso = false;
            // Starts at -1 rather than 0, so an explicitly stored value of 0 days can be told
            // apart from one that was never set.
            DiasAcceso = -1;
            ZipFilePhotos = null;
            ResizedImageArrayCredencialPeatonal = null;
            ResizedImageArrayCredencialVehiculo = null;
            ResizedImageArrayPlacas = null;        
        }

        /// <summary>
        /// Nulls all four photo arrays and leaves the text fields and error code intact, so the
        /// result stays readable after its image memory is released. A second call changes nothing.
        /// </summary>
        public void BorrarMemoriaImagenes()
        {
            if (ResizedImageArrayCredencialPeatonal != null)
            {
                ResizedImageArrayCredencialPeatonal = null;
            }
            if (ResizedImageArrayCredencialVehiculo != null)
            {
                ResizedImageArrayCredencialVehiculo = null;
            }
            if (ResizedImageArrayPlacas != null)
            {
                ResizedImageArrayPlacas = null;
            }
            if (ZipFilePhotos != null)
            {
                ZipFilePhotos = null;
            }
        }
    }
}
