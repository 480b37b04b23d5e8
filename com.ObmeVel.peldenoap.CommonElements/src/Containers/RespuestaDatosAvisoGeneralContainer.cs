/*
 * Extends RespuestaBasicaContainer with lists of binary contents and attachments. Without a
 * constructor, both lists start null.
 */
using System.Collections.Generic;

namespace com.ObmeVel.peldenoap.CommonElements.Containers
{
    public class RespuestaDatosAvisoGeneralContainer : RespuestaBasicaContainer
    {
        public List<GeneralBinaryContainer> ListaContenidoBinario { get; set; }
        public List<AvisoAttachmentContainer> ListaAttachments { get; set; }
    }
}
