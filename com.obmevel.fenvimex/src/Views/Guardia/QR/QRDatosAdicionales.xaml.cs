/*
 * Code-behind for a Xamarin.Forms page that gathers extra data for a QR access record, wiring
 * controls to the QRDatosAdicionalesViewModel taken from the XAML binding context. The view model
 * reaches the page through two dialog delegates and a set of events that swap photo button images
 * and commands and refresh the logo. Appearing loads page data through a command. Cancelling, from
 * a button or the back key, asks for confirmation, clears the QR and files, and returns to the
 * Accesos route.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QRDatosAdicionales : ContentPage
    {
        /// <summary>
        /// Characters stripped from entries by OnTextChangedToUppercase; the set includes the space
        /// and the double quote, so both are removed too.
        /// </summary>
        const string specialCharacters = @"'/\%*‘:;.$£&#^@|?+=<>\""_()!¡¿{} ";
        private QRDatosAdicionalesViewModel viewModel;

        public QRDatosAdicionales()
        {
            InitializeComponent();
            // Each RadioButton in stackTipoAcceso gets its own template built by
            // CreateTipoVisitaRadioButtonContent.
            foreach (var radio in stackTipoAcceso.Children.OfType<RadioButton>())
                radio.ControlTemplate = new ControlTemplate(CreateTipoVisitaRadioButtonContent);
            // InitializeComponent must already have set BindingContext to a
            // QRDatosAdicionalesViewModel; otherwise this is null and the next line throws
            // NullReferenceException.
            this.viewModel = base.BindingContext as QRDatosAdicionalesViewModel;

            // The view model calls these delegates to show alerts and yes/no questions on this
            // page and awaits the answer.
            this.viewModel.PreguntarConfirmacion = OnPreguntarConfirmacion;
            this.viewModel.MostrarMensaje = OnMostrarMensaje;
            this.viewModel.UpdatedFraccImage += OnUpdatedFraccImage;
            this.viewModel.UpdatedFotoIDPeatonal += OnUpdatedFotoIDPeatonal;
            this.viewModel.UpdatedFotoIDPeatonalOrig += OnUpdatedFotoIDPeatonalOrig;
            this.viewModel.UpdatedFotoIDVehiculo += OnUpdatedFotoIDVehiculo;
            this.viewModel.UpdatedFotoIDVehiculoOrig += OnUpdatedFotoIDVehiculoOrig;
            this.viewModel.UpdatedFotoPlacas += OnUpdatedFotoPlacas;
            this.viewModel.UpdatedFotoPlacasOrig += OnUpdatedFotoPlacasOrig;
        }

        private async Task OnMostrarMensaje(string mensaje)
        {
            await DisplayAlert("Atención", mensaje, "Ok");
        }

        private async Task<bool> OnPreguntarConfirmacion(string mensaje)
        {
            return await DisplayAlert("Confirmar", mensaje, "Sí", "No");
        }

        /// <summary>
        /// After a new plate photo the button shows it and tapping retakes; the Orig variant below
        /// restores FotoCommand. A null image leaves the button unchanged.
        /// </summary>
        private void OnUpdatedFotoPlacas(object sender, ImageSource imageSrc)
        {
            if (imageSrc != null)
            {
                this.ButtonFotoPlacas.ImageSource = imageSrc;
                this.ButtonFotoPlacas.Command = viewModel.FotoRetakeCommand;
            }
        }

        private void OnUpdatedFotoPlacasOrig(object sender, ImageSource imageSrc)
        {
            if (imageSrc != null)
            {
                this.ButtonFotoPlacas.ImageSource = imageSrc;
                this.ButtonFotoPlacas.Command = viewModel.FotoCommand;
            }
        }

        /// <summary>
        /// Same image and retake pairing as the plate photo, for the vehicle ID button.
        /// </summary>
        private void OnUpdatedFotoIDVehiculo(object sender, ImageSource imageSrc)
        {
            if (imageSrc != null)
            {
                this.ButtonFotoIdVehiculo.ImageSource = imageSrc;
                this.ButtonFotoIdVehiculo.Command = viewModel.FotoRetakeCommand;
            }
        }

        private void OnUpdatedFotoIDVehiculoOrig(object sender, ImageSource imageSrc)
        {
            if (imageSrc != null)
            {
                this.ButtonFotoIdVehiculo.ImageSource = imageSrc;
                this.ButtonFotoIdVehiculo.Command = viewModel.FotoCommand;
            }
        }

        /// <summary>
        /// Same pairing for the pedestrian ID button: the Orig event restores FotoCommand, the
        /// other sets FotoRetakeCommand.
        /// </summary>
        private void OnUpdatedFotoIDPeatonalOrig(object sender, ImageSource imageSrc)
        {
            if (imageSrc != null)
            {
                this.ButtonFotoIdPeatonal.ImageSource = imageSrc;
                this.ButtonFotoIdPeatonal.Command = viewModel.FotoCommand;
            }
        }

        private void OnUpdatedFotoIDPeatonal(object sender, ImageSource imageSrc)
        {
            if (imageSrc != null)
            {
                this.ButtonFotoIdPeatonal.ImageSource = imageSrc;
                this.ButtonFotoIdPeatonal.Command = viewModel.FotoRetakeCommand;
            }
        }

        private void OnUpdatedFraccImage(object sender, EventArgs e)
        {
            // Both the selected image and its Source must exist, or the current logo stays.
            if (this.viewModel.imgFraccSeleccionado != null && this.viewModel.imgFraccSeleccionado.Source != null)
            {
                this.condoImageLogo.Source = this.viewModel.imgFraccSeleccionado.Source;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so page data reloads each time the page is shown again.
            if (viewModel != null && viewModel.GetPageDataCommand.CanExecute(null))
                viewModel.GetPageDataCommand.Execute(null);
        }

        private void OnCancelar(object sender, EventArgs e)
        {
            ValidarCancelacion();
        }

        private async Task ValidarCancelacion()
        {
            if (await DisplayAlert("Confirmar", 
                "¿Desea cancelar el proceso y regresar al menú principal?", "Sí", "No"))
            {
                await CancelarOperacion(this, new EventArgs());
            }
        }

        /// <summary>
        /// Returning true stops the default back navigation. The override must return at once, so
        /// the awaited dialog is posted to the main thread and navigation happens only on "Sí".
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert("Confirmar",
                    "¿Desea cancelar el proceso y regresar al menú principal?", "Sí", "No"))
                {
                    await CancelarOperacion(this, new EventArgs());
                }
            });
            return true;
        }

        private async Task CancelarOperacion(object sender, EventArgs e)
        {
            // QR and files are cleared before navigating; the "//" prefix makes Shell go to
            // Accesos as an absolute route.
            this.viewModel.RemoveQR();
            this.viewModel.EraseFiles();
            await Shell.Current.GoToAsync("//Accesos");
        }

        private void OnPickerColoresSelectedIndexChanged(object sender, EventArgs e)
        {
            Picker pickerColor = (Picker)sender;
            int selectedIndex = pickerColor.SelectedIndex;
            // SelectedIndex is -1 when nothing is chosen, and then nothing is stored.
            if (selectedIndex != -1)
            {
                // The item text is stored before the reset command runs, so the command sees the
                // new colour.
                this.viewModel.ColorVehiculo = pickerColor.Items[selectedIndex];
                if (viewModel != null && viewModel.ResetColoresPickerColorCommand.CanExecute(null))
                    viewModel.ResetColoresPickerColorCommand.Execute(null);
            }
        }

        private void OnTextChangedToUppercase(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // A value set in this handler is applied once it returns, and raises TextChanged again;
            // text already in upper case is not set again, so a rejected value does not come back.
            if (e.NewTextValue != e.NewTextValue?.ToUpperInvariant())
                ((Xamarin.Forms.Entry)sender).Text = e.NewTextValue.ToUpperInvariant();
            // Example: typing "ab c" fails the check because of the space, Text becomes "abc", and
            // the next pass turns it into "ABC".
            if (!string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                // A rejected value loses its rejected characters, wherever they are. Assigning
                // Text raises TextChanged again, so the shortened value is checked on the next
                // pass.
                bool isValid = e.NewTextValue.ToCharArray().All(x => !specialCharacters.Contains(x));
                ((Xamarin.Forms.Entry)sender).Text = isValid ? e.NewTextValue.ToUpperInvariant() : string.Concat(e.NewTextValue.Where(x => !specialCharacters.Contains(x)));
            }
        }
    }
}
