/*
 * Runs a Xamarin.Forms page that finishes a manual exit entry, with its view model taken from the
 * XAML BindingContext. The constructor gives the view model two callbacks so that it can show
 * alerts and ask for confirmation through this page. Each time the page appears, page data is
 * loaded. Cancelling, by button or by back key, asks first, then removes the QR and goes to the
 * "//Accesos" route. Entry text is kept upper case and free of the listed characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QRDatosSalidaManuales : ContentPage
    {
        /// <summary>
        /// Characters removed from typed text; the space is included, so spaces are dropped too.
        /// </summary>
        private const string specialCharacters = "'/\\%*‘:;.$£&#^@|?+=<>\\\"_()!¡¿{} ";
        private QRDatosSalidaManualesViewModel viewModel;

        public QRDatosSalidaManuales()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the radio buttons in stackTipoAcceso.
            foreach (var radio in stackTipoAcceso.Children.OfType<RadioButton>())
                radio.ControlTemplate = CreateRadioButtonTipoVisitaTemplate();
            // Stays null if the BindingContext is of another type.
            viewModel = BindingContext as QRDatosSalidaManualesViewModel;
            viewModel.PreguntarConfirmacion = OnPreguntarConfirmacion;
            viewModel.MostrarMensaje = OnMostrarMensaje;
        }

        private async Task OnMostrarMensaje(string mensaje)
        {
            await DisplayAlert("Atención", mensaje, "Ok");
        }

        private async Task<bool> OnPreguntarConfirmacion(string mensaje)
        {
            // True only when "Sí" is chosen.
            return await DisplayAlert("Confirmar", mensaje, "Sí", "No");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, and only if the command allows it.
            if (viewModel != null && viewModel.GetPageDataCommand.CanExecute(null))
            {
                viewModel.GetPageDataCommand.Execute(null);
            }
        }

        private void OnCancelar(object sender, EventArgs e)
        {
            ValidarCancelacion();
        }

        private async Task ValidarCancelacion()
        {
            if (await DisplayAlert("Confirmar", "¿Desea cancelar el proceso y regresar al menú principal?", "Sí", "No"))
            {
                await CancelarOperacion(this, new EventArgs());
            }
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            // The override must return synchronously, so the async dialog is queued on the main
            // thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert("Confirmar", "¿Desea cancelar el proceso y regresar al menú principal?", "Sí", "No"))
                {
                    await CancelarOperacion(this, new EventArgs());
                }
            });
            // Returning true consumes the back press; leaving happens only through the dialog.
            return true;
        }

        private async Task CancelarOperacion(object sender, EventArgs e)
        {
            // The QR is removed before navigating away.
            viewModel.RemoveQR();
            await Shell.Current.GoToAsync("//Accesos");
        }

        private void OnTextChangedToUppercase(object sender, TextChangedEventArgs e)
        {
            // A value set in this handler is applied once it returns, and raises TextChanged again;
            // text already in upper case is not set again, so a rejected value does not come back.
            if (e.NewTextValue != e.NewTextValue?.ToUpperInvariant())
                (sender as Entry).Text = e.NewTextValue.ToUpperInvariant();
            // For example, "ab.c" becomes "abc" here, then "ABC" on the next pass.
            if(!string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                // The special characters are dropped wherever they are; setting Text here raises
                // this handler again with the shortened value.
                bool isValid = e.NewTextValue.ToCharArray().All(x => !specialCharacters.Contains(x));

                (sender as Entry).Text = isValid ? e.NewTextValue.ToUpperInvariant() : string.Concat(e.NewTextValue.Where(x => !specialCharacters.Contains(x)));
            }
        }
    }
}
