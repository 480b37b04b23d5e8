/*
 * Lets code clear the resized credential and plate images of any implementing result without
 * knowing its concrete type.
 */
namespace com.obmevel.SharedElementsNetCore.Containers
{
    public interface IResultadoInfoBase
    {        
        byte[] ResizedImageArrayCredencialPeatonal { get; set; }
        byte[] ResizedImageArrayCredencialVehiculo { get; set; }
        byte[] ResizedImageArrayPlacas { get; set; }
        void BorrarMemoriaImagenes();
    }
}
