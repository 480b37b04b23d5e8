/*
 * Entry scanner page: takes its view model from the XAML binding context and lets the view model's
 * StopScanning and EraseScanner events drive the shared scanner. A read code leads to
 * QREstatusLecturaEntrada.
 */
using Xamarin.Forms.Xaml;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QREscanearEntrada : QREscanearPage
    {
        private QREscanearEntradaViewModel viewModel;

        public QREscanearEntrada() : base("QREstatusLecturaEntrada")
        {
            InitializeComponent();
            viewModel = BindingContext as QREscanearEntradaViewModel;
            viewModel.EraseScanner += OnEraseScanner;
            viewModel.StopScanning += OnStopScanning;
            Preparar(gridScanner, viewModel.GuardadCodigoQREncriptado);
        }
    }
}
