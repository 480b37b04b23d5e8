/*
 * Holds one fraccionamiento's key, name, short time-zone string and logo bytes, along with its
 * properties indexed by string key.
 */
using System.Collections.Generic;

namespace com.obmevel.SharedElementsNetCore.Containers
{
    public class FraccionamientosContainer
    {


        public string ClaveFraccionamiento { get; set; }
        public string NombreFraccionamiento { get; set; }
        public string ShortTimeZone { get; set; }
        public byte[] LogoImage { get; set; }
        /// <summary>
        /// Starts as null because the empty constructor does not create it, so callers must assign
        /// a dictionary before adding to it.
        /// </summary>
        public Dictionary<string, PropiedadesContainer> Propiedades { get; set; }

        public FraccionamientosContainer()
        {

        }
    }




}
