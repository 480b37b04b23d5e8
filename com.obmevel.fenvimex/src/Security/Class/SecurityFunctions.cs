/*
 * Forwards encryption and app-settings requests to the platform implementation of
 * ISecurityFunctions, resolved through Xamarin.Forms DependencyService, so shared code needs no
 * platform specifics.
 */
using System;
using com.obmevel.fenvimex.Security.Interface;
using Xamarin.Forms;

namespace com.obmevel.fenvimex.Security.Class
{
    public class SecurityFunctions
    {
        public int DoEncrypt(string stringToEncrypt, string sEncryptionKey, byte[] IV, out String sResult, out String sErrorMessage)
        {
            // The language requires out parameters to be assigned; the platform call then sets
            // both.
            sResult = null;
            sErrorMessage = null;
            return DependencyService.Get<ISecurityFunctions>().DoEncrypt(stringToEncrypt, sEncryptionKey, IV, out sResult, out sErrorMessage);
        }

        public void OpenAppSettings()
        {
            DependencyService.Get<ISecurityFunctions>().OpenAppSettings();
        }
    }
}
