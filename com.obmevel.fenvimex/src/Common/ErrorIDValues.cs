using com.obmevel.SharedElementsNetCore.Global;

namespace com.obmevel.fenvimex.Common
{
    /// <summary>
    /// Result codes of the guard list call as the Accesos screen names them. Each value is the
    /// GlobalConstants code whose message the screen shows, so every screen gives the same text
    /// for a code.
    /// </summary>
    public enum ErrorIDValues
    {
        SIN_ERRORES = GlobalConstants.OK,
        OPERACION_CANCELADA = GlobalConstants.NO_DATA_FOUND,
        ERROR_SERVIDOR_RH = GlobalConstants.EXCEPTION_AT_SERVER_SIDE,
        NO_HAY_INTERNET = GlobalConstants.NO_INTERNET_DETECTED,
        FALLO_CONTACTAR_SERVIDOR_RH = GlobalConstants.SERVER_CONNECTION_FAILURE,
        FALLO_CONTACTAR_GUARDIA_RH = GlobalConstants.SERVER_CONNECTION_TIMEOUT,
        PARAMETROS_NO_CORRESPONDEN = GlobalConstants.INVALID_ENCRYPTED_VALUE,
        CREDENCIALES_INVALIDAS = GlobalConstants.DEVICE_IS_NO_LONGER_AUTHORIZED,
        USUARIO_INVALIDO = GlobalConstants.CANNOT_ENCRYPT_VAL_VALUE,
        USER_PASSWORD_NO_COINCIDEN = GlobalConstants.INVALID_TABLE_VALUE
    }
}
