/*
 * Declares DoEncrypt, returning an int with result and error text as out strings, plus
 * OpenAppSettings.
 */
namespace com.obmevel.fenvimex.Security.Interface
{
    public interface ISecurityFunctions
    {
        int DoEncrypt(string stringToEncrypt, string sEncryptionKey, byte[] IV, out string sResult, out string sErrorMessage);
        void OpenAppSettings();
    }
}
