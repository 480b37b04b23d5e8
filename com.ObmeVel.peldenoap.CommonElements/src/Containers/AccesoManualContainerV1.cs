/*
 * Holds the data of one manually recorded access as plain settable properties, plus the three
 * image byte arrays that IResultadoInfoBase requires. Nothing here validates or links the fields.
 * Callers fill them and can call BorrarMemoriaImagenes to drop the image arrays once they are no
 * longer needed.
 */
using System.Collections.Generic;

namespace com.ObmeVel.peldenoap.CommonElements.Containers
{
    public class AccesoManualContainerV1 : IResultadoInfoBase
    {
        public string ID { get; set; }
        public string Val { get; set; }

        public string ClaveFracc { get; set; }
        /// <summary>
        /// Left null by the constructor, so readers must check it before enumerating.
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

        public string Placas { get; set; }
        public string MarcaVehiculo { get; set; }
        public string ColorVehiculo { get; set; }
        public string NumTarjeton { get; set; }
        public string NumCajon { get; set; }
        public string IDGuardia { get; set; }


        /// <summary>
        /// Kept as a string, so no date format or UTC offset is enforced here.
        /// </summary>
        public string FechaAccesoUTC { get; set; }


        public AccesoManualContainerV1()
        {
            // Null is already the default for array properties, so all three image slots start
            // empty.
            this.ResizedImageArrayCredencialPeatonal = null;
            this.ResizedImageArrayCredencialVehiculo = null;
            this.ResizedImageArrayPlacas = null;
        }

        public void BorrarMemoriaImagenes()
        {
            // Each array is set to null so its memory can be reclaimed once nothing else
            // references it. The null checks do not change the result.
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
        }




    }
}
