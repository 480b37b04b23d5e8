using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    /// <summary>
    /// Code-behind shared by the entry and exit scanner pages, which differ only in their view model
    /// and the status page a read code goes to.
    /// </summary>
    public class QREscanearPage : ContentPage
    {
        private readonly string paginaEstatus;
        private Grid gridScanner;
        private Action<string, string> guardarCodigoQR;
        private ZXingScannerView scanner;

        protected QREscanearPage(string paginaEstatus)
        {
            this.paginaEstatus = paginaEstatus;
        }

        /// <summary>
        /// Called by the page once its XAML is loaded: the grid that holds the scanner and the view
        /// model's method that keeps a read code under a key.
        /// </summary>
        protected void Preparar(Grid gridScanner, Action<string, string> guardarCodigoQR)
        {
            this.gridScanner = gridScanner;
            this.guardarCodigoQR = guardarCodigoQR;
        }

        /// <summary>
        /// A new scanner is built on every appearance and dropped when the page is left, so the
        /// camera is released while the page is hidden.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            OnEraseScanner(this, null);
            scanner = new ZXingScannerView
            {
                Options = new MobileBarcodeScanningOptions { PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE } }
            };
            scanner.OnScanResult += OnScanResult;
            gridScanner.Children.Add(scanner);
            // Scanning starts once the result handler is attached, so no code read is missed.
            scanner.IsAnalyzing = true;
            scanner.IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            OnEraseScanner(this, null);
            base.OnDisappearing();
        }

        protected void OnStopScanning(object sender, EventArgs e)
        {
            if (scanner != null)
            {
                scanner.IsAnalyzing = false;
                scanner.IsScanning = false;
            }
        }

        protected void OnEraseScanner(object sender, EventArgs e)
        {
            if (scanner != null)
            {
                OnStopScanning(sender, e);
                scanner.OnScanResult -= OnScanResult;
                gridScanner.Children.Clear();
                scanner = null;
            }
        }

        /// <summary>
        /// Only a short key goes in the route; the scanned text waits in DicInformacionQR for the
        /// status page.
        /// </summary>
        private void OnScanResult(Result result)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (scanner == null || !scanner.IsAnalyzing)
                    return;

                OnStopScanning(this, null);
                string guiTemp = Guid.NewGuid().ToString("N");
                guardarCodigoQR(guiTemp, result.Text);
                await Shell.Current.GoToAsync($"{paginaEstatus}?token={guiTemp}");
            });
        }

        protected async void OnCancelar(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("//Accesos");
        }
    }
}
