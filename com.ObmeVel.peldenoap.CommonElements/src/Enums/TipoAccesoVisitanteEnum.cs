/*
 * NINGUNO is 0, the enum's default, so an unset field reads as NINGUNO.
 */
namespace com.ObmeVel.peldenoap.CommonElements.Enums
{
    public enum TipoAccesoVisitanteEnum
    {
        NINGUNO = 0,
        PEATONAL = 1,
        VEHICULO = 2
    }
}
