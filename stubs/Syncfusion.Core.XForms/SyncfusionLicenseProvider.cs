// Stand-in for Syncfusion.Licensing.SyncfusionLicenseProvider (Syncfusion.Licensing package), which no registry here
// serves. The licence check stays in force: no key is valid here and none is made. As the product does with a key it
// cannot validate, the controls are marked unlicensed and a licence warning is raised for the host to show, while the
// app goes on.
using System;
using System.Collections.Generic;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        /// <summary>Text of the licence warning the product shows when no valid key was registered.</summary>
        public const string Warning = "This application uses Syncfusion controls without a valid licence key. " +
                                      "Register a valid key to remove this licence validation message.";

        private static readonly object bloqueo = new object();
        private static readonly HashSet<string> controlesSinLicencia = new HashSet<string>();

        /// <summary>The warning shown so far (null until a key is registered or a control is created).</summary>
        public static string LicenseWarning { get; private set; }

        /// <summary>Type names of the controls created without a licence.</summary>
        public static IReadOnlyCollection<string> UnlicensedControls
        {
            get { lock (bloqueo) { return new List<string>(controlesSinLicencia); } }
        }

        /// <summary>Raised each time the licence warning is shown; the argument is its text.</summary>
        public static event EventHandler<string> LicenseWarningShown;

        /// <summary>
        /// Registers the application's key. No key can be validated here, so the key is rejected (it is neither
        /// kept nor replaced by a made one) and the licence warning is shown.
        /// </summary>
        public static void RegisterLicense(string licenseKey)
        {
            ShowWarning();
        }

        /// <summary>Called by every control when it is created: without a valid key the control is unlicensed.</summary>
        public static bool ValidateLicense(Type control)
        {
            bool nuevo;
            lock (bloqueo) { nuevo = controlesSinLicencia.Add(control.FullName); }
            if (nuevo && LicenseWarning == null)
            {
                ShowWarning();
            }
            return false;
        }

        private static void ShowWarning()
        {
            LicenseWarning = Warning;
            LicenseWarningShown?.Invoke(null, Warning);
        }
    }
}
