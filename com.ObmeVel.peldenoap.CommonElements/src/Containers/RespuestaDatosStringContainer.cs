/*
 * Adds a token string and a list of string containers to RespuestaBasicaContainer. Both start null
 * after the base constructor sets ETag.
 */
using System.Collections.Generic;

namespace com.ObmeVel.peldenoap.CommonElements.Containers
{
    public class RespuestaDatosStringContainer : RespuestaBasicaContainer
    {
        public string StrToken { get; set; }
        public List<GeneralStringsContainer> ListaContenidoDatos { get; set; }
        
        public RespuestaDatosStringContainer()
        {
            StrToken = null;
            ListaContenidoDatos = null;
        }
    }
}
