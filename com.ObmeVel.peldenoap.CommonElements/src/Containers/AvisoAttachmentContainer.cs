/*
 * Describes one attachment by names, path, MIME type and storage id. FechaRenovacion starts at
 * DateTime.MaxValue, the opposite of AdminLogoContainer's MinValue default.
 */
using System;

namespace com.ObmeVel.peldenoap.CommonElements.Containers
{
    public class AvisoAttachmentContainer
    {
        public DateTime FechaRenovacion { get; set; }
        public string OriginalName { get; set; }
        public string LocalPathAndName { get; set; }
        public string MimeType { get; set; }
        public string StorageID { get; set; }

        public AvisoAttachmentContainer()
        {
            FechaRenovacion = DateTime.MaxValue;
        }
    }
}
