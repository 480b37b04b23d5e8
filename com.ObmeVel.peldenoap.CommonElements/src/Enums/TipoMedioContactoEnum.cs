/*
 * Values run from 0 to 6, with NINGUNO at 0, the value an unset field holds.
 */
namespace com.ObmeVel.peldenoap.CommonElements.Enums
{
    public enum TipoMedioContactoEnum
    {
        NINGUNO = 0,
        VIGILANCIA = 1,
        EMAIL = 2,
        TELEFONO = 3,
        TELEFONO_EMERGENCIA = 4,
        WHATSAPP = 5,
        TELEGRAM = 6
    }
}
