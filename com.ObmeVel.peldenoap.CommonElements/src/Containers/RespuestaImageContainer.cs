/*
 * Adds one ImagenContainer to the basic response. It starts null.
 */
namespace com.ObmeVel.peldenoap.CommonElements.Containers
{
    public class RespuestaImageContainer : RespuestaBasicaContainer
    {
        public ImagenContainer ImageCont { get; set; }
    }
}
