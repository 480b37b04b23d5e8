/*
 * Builds a Xamarin.Forms page bound to a new ConfiguracionViewModel, asks that view model to load
 * page data each time the page appears, and forwards the entry and exit toggle events to its
 * commands, each only when the command's CanExecute allows.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.obmevel.fenvimex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Configuracion : ContentPage
    {
        ConfiguracionViewModel viewModel;

        public Configuracion()
        {
            InitializeComponent();
            viewModel = new ConfiguracionViewModel();
            BindingContext = viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not just the first.
            if (viewModel != null && viewModel.GetPageDataCommand.CanExecute(null))
            {
                viewModel.GetPageDataCommand.Execute(null);
            }
        }
        private void OnToggledRegistroEntrada(object sender, ToggledEventArgs e)
        {
            // The toggle's new value in e is not forwarded; the command gets null.
            if (viewModel != null && viewModel.RegistroPermisoEntradaCommand.CanExecute(null))
            {
                viewModel.RegistroPermisoEntradaCommand.Execute(null);
            }
        }
        private void OnToggledRegistroSalida(object sender, ToggledEventArgs e)
        {
            if (viewModel != null && viewModel.RegistroPermisoSalidaCommand.CanExecute(null))
            {
                viewModel.RegistroPermisoSalidaCommand.Execute(null);
            }
        }
    }
}
