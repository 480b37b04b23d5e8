/*
 * The values skip 3, so (TipoVisitanteEnum)3 has no name. NINGUNO is 0, the default.
 */
namespace com.ObmeVel.peldenoap.CommonElements.Enums
{
    public enum TipoVisitanteEnum
    {
        NINGUNO = 0,
        VISITA = 1,
        SERVICIO_DOMESTICO = 2,
        PROVEEDOR = 4
    }
}
