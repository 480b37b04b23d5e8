/*
 * Extends RespuestaBasicaContainer with a string list and a binary list. The base constructor runs
 * first and sets ETag to "X", then this one leaves both lists null.
 */
using System.Collections.Generic;

namespace com.ObmeVel.peldenoap.CommonElements.Containers
{   public class RespuestaDatosBinarioContainer : RespuestaBasicaContainer
    {
        public List<GeneralStringsContainer> ListaContenidoDatos { get; set; }
        public List<GeneralBinaryContainer> ListaContenidoBinario { get; set; }

        public RespuestaDatosBinarioContainer()
        {
            ListaContenidoDatos = null;
            ListaContenidoBinario = null;
        }
    }
}
