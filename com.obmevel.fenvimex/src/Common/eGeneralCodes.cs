using com.obmevel.SharedElementsNetCore.Global;

namespace com.obmevel.fenvimex.Common
{
    /// <summary>
    /// Result codes of the guard list and guard delete calls as the guard selection screen names
    /// them. Each value is the GlobalConstants code whose message the screen shows, so every
    /// screen gives the same text for a code.
    /// </summary>
    public enum eGeneralCodes
    {
        OK = GlobalConstants.OK,
        DatoNoLocalizado = GlobalConstants.NO_DATA_FOUND,
        CanNotReadData = GlobalConstants.EXCEPTION_AT_SERVER_SIDE,
        NotNetworkData = GlobalConstants.NO_INTERNET_DETECTED,
        TimedOutError = GlobalConstants.SERVER_CONNECTION_FAILURE,
        NoServerConnection = GlobalConstants.SERVER_CONNECTION_TIMEOUT,
        BadDeviceSignature = GlobalConstants.INVALID_ENCRYPTED_VALUE,
        UsuarioNoVigente = GlobalConstants.DEVICE_IS_NO_LONGER_AUTHORIZED,
        BadDataSignature = GlobalConstants.CANNOT_ENCRYPT_VAL_VALUE,
        BadTokenSignature = GlobalConstants.INVALID_TABLE_VALUE,
        DatoNoValido = GlobalConstants.INVALID_INPUT_PARAMETER
    }
}
