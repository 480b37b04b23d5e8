/*
 * Page that gathers extra exit data in the QR flow. The constructor gives each radio button in
 * stackTipoAcceso a custom template, takes the view model from the XAML binding context and gives
 * it two alert callbacks, so the view model can show messages and ask yes/no questions through
 * this page. Each time the page appears, the view model's data command runs if it can, and the
 * view model's image event keeps the logo in step. Cancelling by button or back button asks for
 * confirmation, then removes the QR in the view model and navigates to the Accesos route.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QRDatosSalidaAdicionales : ContentPage
    {
        /// <summary>
        /// Entry input loses any character in this set, including the space.
        /// </summary>
        private const string specialCharacters = "'/\\%*‘:;.$£&#^@|?+=<>\\\"_()!¡¿{} ";
        private QRDatosAdicionalesSalidaViewModel viewModel;

        public QRDatosSalidaAdicionales()
        {
            InitializeComponent();
            foreach (var radio in stackTipoAcceso.Children.OfType<RadioButton>())
                radio.ControlTemplate = CreateTipoVisitaRadioButtonTemplate();

            // The binding context comes from the XAML, so this must follow InitializeComponent,
            // and the lines below need it to be this view model type.
            viewModel = BindingContext as QRDatosAdicionalesSalidaViewModel;

            viewModel.PreguntarConfirmacion = OnPreguntarConfirmacion;
            viewModel.MostrarMensaje = OnMostrarMensaje;

            viewModel.UpdatedFraccImage += OnUpdatedFraccImage;
        }

        private async Task OnMostrarMensaje(String mensaje)
        {
            await DisplayAlert("Atención", mensaje, "Ok");
        }

        private async Task<bool> OnPreguntarConfirmacion(String mensaje)
        {
            return await DisplayAlert("Confirmar", mensaje, "Sí", "No");
        }

        private void OnUpdatedFraccImage(Object sender, EventArgs e)
        {
            // With no selected image or source, the current logo is kept rather than cleared.
            if(viewModel.imgFraccSeleccionado != null && viewModel.imgFraccSeleccionado.Source != null)
            {
                condoImageLogo.Source = viewModel.imgFraccSeleccionado.Source;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so data is loaded again when the user comes back to this
            // page.
            if (viewModel != null && viewModel.GetPageDataCommand.CanExecute(null))
            {
                viewModel.GetPageDataCommand.Execute(null);
            }
        }

        
        private void OnCancelar(object sender, EventArgs e)
        {
            ValidarCancelacion();
        }

        async Task ValidarCancelacion()
        {
            if (await DisplayAlert("Confirmar", "¿Desea cancelar el proceso y regresar al menú principal?", "Sí", "No"))
            {
                await CancelarOperacion(this, new EventArgs());
            }
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();

            // The alert is awaited on the main thread while true is returned at once, which blocks
            // the default back navigation; the page is left only if the user confirms.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert("Confirmar", "¿Desea cancelar el proceso y regresar al menú principal?", "Sí", "No"))
                {
                    await CancelarOperacion(this, new EventArgs());
                }
            });

            return true;
        }

        private async Task CancelarOperacion(object sender, EventArgs e)
        {
            // The QR is removed before the absolute "//Accesos" navigation replaces the page.
            viewModel.RemoveQR();

            await Shell.Current.GoToAsync("//Accesos");
        }

        private void OnTextChangedToUppercase(object sender, TextChangedEventArgs e)
        {
            // A value set in this handler is applied once it returns, and raises TextChanged again;
            // text already in upper case is not set again, so a rejected value does not come back.
            if (e.NewTextValue != e.NewTextValue?.ToUpperInvariant())
                (sender as Entry).Text = e.NewTextValue.ToUpperInvariant();
            // Text with a set character is stripped but not upper-cased here; for example "a.b"
            // becomes "ab", and the TextChanged this raises turns it into "AB".
            if(!String.IsNullOrWhiteSpace(e.NewTextValue))
            {
                bool isValid = e.NewTextValue.ToCharArray().All(x => !specialCharacters.Contains(x));
                (sender as Entry).Text = isValid? e.NewTextValue.ToUpperInvariant(): string.Concat(e.NewTextValue.Where(x => !specialCharacters.Contains(x)));
            }
        }
    }
}
