using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QREscanearEntrada : ContentPage
    {
        private QREscanearEntradaViewModel viewModel;
        private ZXingScannerView scanner;

        public QREscanearEntrada()
        {
            InitializeComponent();
            viewModel = BindingContext as QREscanearEntradaViewModel;
            viewModel.EraseScanner += OnEraseScanner;
            viewModel.StopScanning += OnStopScanning;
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

        private void OnStopScanning(object sender, EventArgs e)
        {
            if (scanner != null)
            {
                scanner.IsAnalyzing = false;
                scanner.IsScanning = false;
            }
        }

        private void OnEraseScanner(object sender, EventArgs e)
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
                viewModel.GuardadCodigoQREncriptado(guiTemp, result.Text);
                await Shell.Current.GoToAsync($"QREstatusLecturaEntrada?token={guiTemp}");
            });
        }

        private async void OnCancelar(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("//Accesos");
        }
    }
}
