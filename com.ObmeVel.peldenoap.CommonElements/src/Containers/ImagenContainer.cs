/*
 * Holds one image as bytes together with its content type and id, all null until set.
 */
namespace com.ObmeVel.peldenoap.CommonElements.Containers
{
    public class ImagenContainer
    {
        /// <summary>
        /// The ContentType getter and setter only pass values through this field, so it behaves
        /// like an auto-property.
        /// </summary>
        private string contentType;
        public string ContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }
        public byte[] Imagen { get; set; }
        public string IdImagen { get; set; }

        public ImagenContainer()
        {
            IdImagen = null;
            ContentType = null;
            Imagen = null;
        }
    }
}
