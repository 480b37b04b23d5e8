/*
 * Requires three image byte arrays and a method that clears them. AccesoManualContainerV1
 * implements it, and RespuestaRegistrosBitacoraV1 inherits that.
 */
namespace com.ObmeVel.peldenoap.CommonElements.Containers
{
    public interface IResultadoInfoBase
    {
        byte[] ResizedImageArrayCredencialPeatonal { get; set; }
        byte[] ResizedImageArrayCredencialVehiculo { get; set; }
        byte[] ResizedImageArrayPlacas { get; set; }
        void BorrarMemoriaImagenes();
    }
}
