/*
 * Describes one registered device: its identity, status, validity dates, credentials, hardware,
 * platform and location. Every field is a string, dates and coordinates included, so any parsing
 * or validation is left to the code that reads or writes it.
 */
namespace com.obmevel.SharedElementsNetCore.Containers
{
    public class DispositivosContainer
    {
        public string IdDispositivo { get; set; }
        public string Status { get; set; }
        public string FechaInicioVigencia { get; set; }
        public string Tabla { get; set; }
        public string UltimoCambioUTC { get; set; }
        public string FechaFinVigencia { get; set; }
        public string Pass { get; set; }
        public string IdDispositivoEnc { get; set; }
        public string CodigoValidacion { get; set; }
        public string Fabricante { get; set; }
        public string Modelo { get; set; }
        public string NombreDispositivo { get; set; }
        public string TipoDispositivo { get; set; }
        public string Plataforma { get; set; }
        public string VersionPlataforma { get; set; }
        /// <summary>
        /// Latitude and longitude are stored as text, so number formatting is not enforced here.
        /// </summary>
        public string UbicacionLatitud { get; set; }
        public string UbicacionLongitud { get; set; }

        public DispositivosContainer()
        {
            
        }

    }
}
