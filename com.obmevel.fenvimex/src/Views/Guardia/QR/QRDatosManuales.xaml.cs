/*
 * Runs a data-entry page, giving its view model delegates for alerts and yes/no questions and
 * reacting to the view model's photo events. Each of three photo buttons swaps its image and its
 * command whenever the view model reports a new picture or the original one, so the next tap
 * either retakes or takes a photo. Pickers pass chosen properties and a vehicle color to the view
 * model, and entries are kept in upper case without the listed symbols. Cancelling, by button or
 * by the back key, asks first, then clears the QR and files and navigates to the access route.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Syncfusion.XForms.Buttons;
using Lottie.Forms;
using System.Collections.Generic;


namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QRDatosManuales : ContentPage
    {
        /// <summary>
        /// Characters that OnTextChangedToUppercase removes from an entry's text.
        /// </summary>
        private const string specialCharacters = "'/\\%*‘:;.$£&#^@|?+=<>\\\"_()!¡¿{} ";

        private QRDatosManualesViewModel viewModel;

        public QRDatosManuales()
        {
            InitializeComponent();
            // Every RadioButton in both groups gets the same custom template; children of other
            // types are skipped by OfType.
            foreach (var radio in stackTipoVisitante.Children.Concat(stackTipoAcceso.Children).OfType<RadioButton>())
                radio.ControlTemplate = CrearTemplateRadioButtonTipoVisita();

            // BindingContext must already hold a QRDatosManualesViewModel once InitializeComponent
            // returns; otherwise viewModel is null and the assignments below throw.
            viewModel = BindingContext as QRDatosManualesViewModel;
            // These delegates let the view model show dialogs through this page without
            // referencing it.
            viewModel.PreguntarConfirmacion = OnPreguntarConfirmacion;
            viewModel.MostrarMensaje = OnMostrarMensaje;

            viewModel.UpdatedFotoIDPeatonal += OnUpdatedFotoIDPeatonal;
            viewModel.UpdatedFotoIDPeatonalOrig += OnUpdatedFotoIDPeatonalOrig;

            viewModel.UpdatedFotoIDVehiculo += OnUpdatedFotoIDVehiculo;
            viewModel.UpdatedFotoIDVehiculoOrig += OnUpdatedFotoIDVehiculoOrig;

            viewModel.UpdatedFotoPlacas += OnUpdatedFotoPlacas;
            viewModel.UpdatedFotoPlacasOrig += OnUpdatedFotoPlacasOrig;
        }

        /// <summary>
        /// Returning true always consumes the back press; leaving the page happens only if the user
        /// confirms in the alert.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();

            // The alert is awaited inside a queued main-thread call because this override must
            // return its bool synchronously.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert("Confirmar", "¿Desea cancelar el proceso y regresar al menú principal?", "Sí", "No") == true)
                {
                    await CancelarOperacion(this, new EventArgs());
                }
            });

            return true;
        }

        private async Task OnMostrarMensaje(string mensaje)
        {
            await DisplayAlert("Atención", mensaje, "Ok");
        }

        private async Task<bool> OnPreguntarConfirmacion(string mensaje)
        {
            return await DisplayAlert("Confirmar", mensaje, "Sí", "No");
        }

        #region UPDATED EVENT HANDLERS

        /// <summary>
        /// Events without "Orig" install FotoRetakeCommand, the "Orig" ones install FotoCommand; a
        /// null image leaves the button's image and command unchanged.
        /// </summary>
        private void OnUpdatedFotoPlacas(object sender, ImageSource imageSrc)
        {
            if (imageSrc != null)
            {
                ButtonFotoPlacas.ImageSource = imageSrc;
                ButtonFotoPlacas.Command = viewModel.FotoRetakeCommand;
            }
        }
        private void OnUpdatedFotoPlacasOrig(object sender, ImageSource imageSrc)
        {
            if (imageSrc != null)
            {
                ButtonFotoPlacas.ImageSource = imageSrc;
                ButtonFotoPlacas.Command = viewModel.FotoCommand;
            }
        }

        private void OnUpdatedFotoIDVehiculo(object sender, ImageSource imageSrc)
        {
            if (imageSrc != null)
            {
                ButtonFotoIdVehiculo.ImageSource = imageSrc;
                ButtonFotoIdVehiculo.Command = viewModel.FotoRetakeCommand;
            }
        }
        private void OnUpdatedFotoIDVehiculoOrig(object sender, ImageSource imageSrc)
        {
            if (imageSrc != null)
            {
                ButtonFotoIdVehiculo.ImageSource = imageSrc;
                ButtonFotoIdVehiculo.Command = viewModel.FotoCommand;
            }
        }


        private void OnUpdatedFotoIDPeatonalOrig(object sender, ImageSource imageSrc)
        {
            if (imageSrc != null)
            {
                ButtonFotoIdPeatonal.ImageSource = imageSrc;
                ButtonFotoIdPeatonal.Command = viewModel.FotoCommand;
            }
        }

        private void OnUpdatedFotoIDPeatonal(object sender, ImageSource imageSrc)
        {
            if (imageSrc != null)
            {
                ButtonFotoIdPeatonal.ImageSource = imageSrc;
                ButtonFotoIdPeatonal.Command = viewModel.FotoRetakeCommand;
            }
        }

        #endregion UPDATED EVENT HANDLERS

        /// <summary>
        /// The page data is requested on every appearance, not only the first, and only when the
        /// command allows it.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if(viewModel != null) 
            {
                if (viewModel.GetPageDataCommand.CanExecute(null))
                {
                    viewModel.GetPageDataCommand.Execute(null);
                }
            }
        }

        private void OnCancelar(object sender, EventArgs e)
        {
            ValidarCancelacion();
        }

        private async Task ValidarCancelacion()
        {
            if (await DisplayAlert("Confirmar", "¿Desea cancelar el proceso y regresar al menú principal?", "Sí", "No") == true)
            {
                await CancelarOperacion(this, new EventArgs());
            }
        }

        /// <summary>
        /// The QR and files are cleared before navigation; "//" makes the route absolute, so the
        /// access route replaces the current navigation stack.
        /// </summary>
        private async Task CancelarOperacion(object sender, EventArgs e)
        {
            viewModel.RemoveQR();
            viewModel.EraseFiles();
            await Shell.Current.GoToAsync("//Accesos");
        }

        private void OnPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            // The cast throws if this handler is attached to something other than a Picker.
            var picker = (Picker)sender;

            int selectedIndex = picker.SelectedIndex;

            // Resetting SelectedIndex to -1 below raises this event again; the -1 check makes that
            // second call do nothing.
            if (selectedIndex != -1)
            {
                string name = picker.Items[selectedIndex];
                // Item text may carry a marker that the stored names lack, so it is stripped
                // first: "Casa 5 ->Morosidad<-" becomes "Casa 5", which then matches Nombre.
                if (name.Contains("->Morosidad<-"))
                {
                    name = name.Replace("->Morosidad<-", "");
                    name = name.Trim();
                }

                // FirstOrDefault returns the first property with that name, or null when none
                // matches, in which case nothing is added.
                Propiedad prop = viewModel.ListaPropiedadesDisponiblesOrig.Where(x => x.Nombre == name).FirstOrDefault();
                if (prop != null)
                {
                    // The Contains check keeps a property from being added twice when it is picked
                    // again.
                    if (!viewModel.ListaPropiedadesAgregadas.Contains(prop))
                    {
                        viewModel.ListaPropiedadesAgregadas.Add(prop);

                        if (viewModel.ResetPropsPickerColorCommand.CanExecute(null))
                        {
                            viewModel.ResetPropsPickerColorCommand.Execute(null);
                        }
                    }
                }
                // Clearing the selection lets the same item be chosen again and raise the event
                // once more.
                picker.SelectedIndex = -1; //indicamos que la selección actual debe resetearse
            }
        }

        private void OnPickerColoresSelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;

            int selectedIndex = picker.SelectedIndex;

            // Unlike the property picker, this one keeps its selection, so the chosen color stays
            // shown.
            if (selectedIndex != -1)
            {
                viewModel.ColorVehiculo = picker.Items[selectedIndex];
                if (viewModel.ResetColoresPickerColorCommand.CanExecute(null))
                {
                    viewModel.ResetColoresPickerColorCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Setting Text raises TextChanged again. The second pass sees text that is already upper
        /// case and without rejected characters, so it sets the same value and the loop stops.
        /// </summary>
        private void OnTextChangedToUppercase(object sender, TextChangedEventArgs e)
        {
            // A value set in this handler is applied once it returns, and raises TextChanged again;
            // text already in upper case is not set again, so a rejected value does not come back.
            if (e.NewTextValue != e.NewTextValue?.ToUpperInvariant())
                (sender as Entry).Text = e.NewTextValue.ToUpperInvariant();

            // A rejected entry drops its rejected characters, wherever they are. Because the list
            // includes the space, spaces are rejected too.
            if (!string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                //Allows only alphabetic and numeric characters
                var consistent = e.NewTextValue.ToCharArray().All(x => !specialCharacters.Contains(x));

                (sender as Entry).Text = consistent ? e.NewTextValue.ToUpperInvariant() : string.Concat(e.NewTextValue.Where(x => !specialCharacters.Contains(x)));
            }
        }
    }
}
