/*
 * Four filter kinds, starting with NINGUNO at zero, then PLACA, TARJETON and PROPIEDAD.
 */
namespace com.obmevel.fenvimex.Views.Guardia
{
    public enum TipoFiltroEnum
    {
        NINGUNO,
        PLACA,
        TARJETON,
        PROPIEDAD
    }
}
