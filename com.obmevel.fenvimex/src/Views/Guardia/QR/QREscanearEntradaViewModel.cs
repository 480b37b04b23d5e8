/*
 * Supports a QR entry screen: a lazily created command lets the user skip scanning by raising
 * EraseScanner and then navigating to the manual-data route. A separate method stores an encrypted
 * QR string in the inherited DicInformacionQR, keyed by guiTemp.
 */
using com.obmevel.fenvimex.Models;
using com.obmevel.SharedElementsNetCore.Containers;
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    internal class QREscanearEntradaViewModel : ItemViewModelParent
    {
        public EventHandler StopScanning;
        public EventHandler EraseScanner;

        private ICommand omitirQRCommand;
        public ICommand OmitirQRCommand => omitirQRCommand ??
            (omitirQRCommand = new Command(async () => await OmitirQR()));
        private bool isBusy;

        private async Task OmitirQR()
        {
            // isBusy ignores repeated taps while navigation is pending, and the finally block
            // resets it even if GoToAsync throws.
            if (!isBusy)
            {
                try
                {
                    isBusy = true;
                    EraseScanner?.Invoke(this, null);
                    await Shell.Current.GoToAsync("QRDatosManuales"); 
                }
               finally
                {
                    isBusy = false;
                }
            }
        }
        /// <summary>
        /// Overwrites any existing entry for guiTemp instead of failing on a duplicate key, and the
        /// stored container sets only QREnc.
        /// </summary>
        public void GuardadCodigoQREncriptado(string guiTemp, string qrEnc)
        {
            var contenedor = new ResultadoInfoCodigoQR
            {
                QREnc = qrEnc
            };
            if (DicInformacionQR.ContainsKey(guiTemp))
            {
                DicInformacionQR[guiTemp] = contenedor;
            }
            else
            {
                DicInformacionQR.Add(guiTemp, contenedor);
            }
        }
    }
}
