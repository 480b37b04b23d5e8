// Stand-in for ZXing.Net.Mobile.Forms' ZXingScannerView: while it scans and analyses, it decodes the
// picture file in front of the phone's camera (Xamarin.Essentials.DeviceState.ScannerPicture, named
// by the host) with ZXing.Net and raises OnScanResult once per picture.
using System;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false, propertyChanged: OnEstadoCambiado);

        public static readonly BindableProperty IsAnalyzingProperty =
            BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true, propertyChanged: OnEstadoCambiado);

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();

        bool mirando;

        /// <summary>
        /// The camera looks while the view scans and analyses: it reads the picture it sees now and
        /// each one the host puts in front of it later.
        /// </summary>
        static void OnEstadoCambiado(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ZXingScannerView)bindable;
            bool mirar = view.IsScanning && view.IsAnalyzing;
            if (mirar == view.mirando)
                return;
            view.mirando = mirar;
            if (mirar)
            {
                DeviceState.ScannerPictureChanged += view.OnImagenCambiada;
                view.OnImagenCambiada(null, EventArgs.Empty);
            }
            else
            {
                DeviceState.ScannerPictureChanged -= view.OnImagenCambiada;
            }
        }

        void OnImagenCambiada(object sender, EventArgs e)
        {
            // Frames arrive apart from the call that started the camera.
            Device.BeginInvokeOnMainThread(Analizar);
        }

        void Analizar()
        {
            string imagen = DeviceState.ScannerPicture;
            if (!mirando || string.IsNullOrEmpty(imagen))
                return;
            Result result = Decodificar(imagen);
            if (result == null)
                return;
            // The code has been read: the visitor takes it away.
            DeviceState.ScannerPicture = null;
            OnScanResult?.Invoke(result);
        }

        Result Decodificar(string imagen)
        {
            using (var original = SKBitmap.Decode(imagen))
            {
                if (original == null)
                    return null;
                using (var bgra = original.Copy(SKColorType.Bgra8888))
                {
                    var reader = new BarcodeReaderGeneric();
                    if (Options?.PossibleFormats != null)
                        reader.Options.PossibleFormats = Options.PossibleFormats;
                    reader.Options.TryHarder = Options?.TryHarder ?? false;
                    return reader.Decode(bgra.Bytes, bgra.Width, bgra.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
                }
            }
        }
    }
}
