/*
 * Adds an admin id and start and end dates to the image response, with the dates held as strings.
 */
namespace com.ObmeVel.peldenoap.CommonElements.Containers
{
    public class RespuestaLogoAdminContainer : RespuestaImageContainer
    {
        public string IdAdmin { get; set; }
        public string FechaInicio { get; set; }
        public string FechaFinal { get; set; }
    }
}
