/*
 * Holds the data for one manually recorded access and implements IResultadoInfoBase, so code
 * working through that interface can read it and release its image memory. Plain string fields
 * carry the visitor, vehicle, guard and access-time details. Four byte arrays carry photo data:
 * three resized images named in the interface, plus ZipFilePhotos. BorrarMemoriaImagenes drops all
 * four arrays and leaves the text fields as they are. RespuestaRegistrosBitacora derives from this
 * class, so it inherits these fields and the clearing method.
 */
using System.Collections.Generic;

namespace com.obmevel.SharedElementsNetCore.Containers
{
    public class AccesoManualContainer : IResultadoInfoBase
    {
        public string ID { get; set; }
        public string Val { get; set; }
        public string ClaveFracc { get; set; }
        /// <summary>
        /// Maps an int key to a string; the constructor does not create it, so it stays null until
        /// a caller assigns one.
        /// </summary>
        public Dictionary<int, string> ClavePropiedadesVisitar { get; set; }
        public string NombreVisitante { get; set; }
        public string DetallesAdicionales { get; set; }
        public string CodTipoVisitante { get; set; }
        public string TipoAccesoVisitante { get; set; }
        public string StrTipoVisitante { get; set; }
        public string NombreFraccionamiento { get; set; }
        public string NombreGuardia { get; set; }    
        public byte[] ResizedImageArrayCredencialPeatonal { get; set; }
        public byte[] ResizedImageArrayCredencialVehiculo { get; set; }
        public byte[] ResizedImageArrayPlacas { get; set; }
        public byte[] ZipFilePhotos { get; set; }
        public string Placas { get; set; }
        public string MarcaVehiculo { get; set; }
        public string ColorVehiculo { get; set; }
        public string NumTarjeton { get; set; }
        public string NumCajon { get; set; }
        public string IDGuardia { get; set; }
        public string FechaAccesoUTC { get; set; }

        /// <summary>
        /// Sets only the four byte arrays, and only to null, which is already their default; every
        /// other field also starts as null.
        /// </summary>
        public AccesoManualContainer()
        {
            ResizedImageArrayCredencialPeatonal = null;
            ResizedImageArrayCredencialVehiculo = null;
            ResizedImageArrayPlacas = null;
            ZipFilePhotos = null;
        }

        /// <summary>
        /// Clears all four arrays, including ZipFilePhotos, which the interface does not declare;
        /// each array can then be reclaimed once nothing else holds a reference to it. Calling this
        /// twice has no further effect.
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
