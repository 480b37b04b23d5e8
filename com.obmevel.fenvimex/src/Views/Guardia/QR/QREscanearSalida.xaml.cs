/*
 * Exit counterpart of the entry scanner page, with the same wiring of view model events and code
 * storage. A read code leads to QREstatusLecturaSalida.
 */
using Xamarin.Forms.Xaml;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QREscanearSalida : QREscanearPage
    {
        private QREscanearSalidaViewModel viewModel;

        public QREscanearSalida() : base("QREstatusLecturaSalida")
        {
            InitializeComponent();
            viewModel = BindingContext as QREscanearSalidaViewModel;
            viewModel.EraseScanner += OnEraseScanner;
            viewModel.StopScanning += OnStopScanning;
            Preparar(gridScanner, viewModel.GuardadCodigoQREncriptado);
        }
    }
}
