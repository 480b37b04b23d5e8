/*
 * Lets the user skip QR scanning by raising EraseScanner and navigating to the manual-data route,
 * and stores encrypted QR text per key in the inherited DicInformacionQR.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using com.obmevel.SharedElementsNetCore.Containers;
using com.obmevel.fenvimex.Models;

using Xamarin.Forms;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    class QREscanearSalidaViewModel : ItemViewModelParent
    {
        public EventHandler StopScanning;
        public EventHandler EraseScanner;

        #region Comandos de seleccion
        ICommand omitirQRCommand;
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public ICommand OmitirQRCommand => omitirQRCommand ?? (omitirQRCommand = new Command(async () => await OmitirQR()));

        bool isBusy;
        async Task OmitirQR()
        {
            // Ignores repeated taps while a navigation is still running.
            if (isBusy)
                return;

            try
            {
                isBusy = true;
                EraseScanner?.Invoke(this, null);

                await Shell.Current.GoToAsync("QRDatosSalidaManuales");
            }
            finally
            {
                // Reset in finally so a failed navigation does not leave the command blocked.
                isBusy = false;
            }
        }
        #endregion
     

        public void GuardadCodigoQREncriptado(string guiTemp, string qrEnc)
        {
            ResultadoInfoCodigoQR info = new ResultadoInfoCodigoQR() { QREnc = qrEnc };
            // A repeated key overwrites the earlier entry instead of throwing.
            if (DicInformacionQR.ContainsKey(guiTemp))
                DicInformacionQR[guiTemp] = info;
            else
                DicInformacionQR.Add(guiTemp, info);


        }



    }
}
