/*
 * NINGUNO is 0, so a default-initialised field reads as NINGUNO.
 */
namespace com.ObmeVel.peldenoap.CommonElements.Enums
{
    public enum TipoNumeroAccesos
    {
        NINGUNO = 0,
        UNA_VEZ = 1,
        MULTIPLES = 2
    }
}
