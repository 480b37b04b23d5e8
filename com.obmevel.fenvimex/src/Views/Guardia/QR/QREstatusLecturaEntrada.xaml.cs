/*
 * Code-behind for a guard's QR entry status page: it beeps and asks the view model to load data
 * each time it appears, and reacts to three view model events. Those events copy the selected
 * image into one of three coloured image controls, open the additional-data page for the scanned
 * code, or alert and return to scanning. The allow and reject buttons branch on AccesoPermitido,
 * where 0 means allowed. Access is granted only through PermitirAccesoCommand.
 */
using com.obmevel.fenvimex.Interfaces;
using Plugin.SimpleAudioPlayer;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QREstatusLecturaEntrada : ContentPage, ICallOnResume
    {
        private QREstatusLecturaEntradaViewModel viewModel;

        public QREstatusLecturaEntrada()
        {
            InitializeComponent();
            // The XAML must set BindingContext to a QREstatusLecturaEntradaViewModel, because the
            // event subscriptions below dereference viewModel without a null check.
            viewModel = BindingContext as QREstatusLecturaEntradaViewModel;
            viewModel.UpdatedFraccImage += OnUpdatedFraccImage;
            viewModel.MostrarPaginaDatosAdicionales += OnMostrarPaginaDatosAdicionales;
            viewModel.NoQRCodeDetected += OnNoQRCodeDetected;
        }

        private void OnUpdatedFraccImage(object sender, string ctrl)
        {
            // Nothing is copied unless the selected image and its source exist; ctrl values other
            // than "red", "yellow" or "green" are ignored.
            if (viewModel.imgFraccSeleccionado != null
                && viewModel.imgFraccSeleccionado.Source != null)
            {
                switch (ctrl)
                {
                    case "red":
                        condoImageRed.Source = viewModel.imgFraccSeleccionado.Source;
                        break;
                    case "yellow":
                        condoImageYellow.Source = viewModel.imgFraccSeleccionado.Source;
                        break;
                    case "green":
                        condoImageGreen.Source = viewModel.imgFraccSeleccionado.Source;
                        break;
                }
            }
        }

        protected async void OnMostrarPaginaDatosAdicionales(object sender, string codigoQR)
        {
            // Escaping keeps reserved characters in the scanned code from splitting the query
            // string; for example "a&b=c" is sent as "a%26b%3Dc".
            await Shell.Current.GoToAsync($"QRDatosAdicionales?token={Uri.EscapeDataString(codigoQR)}");
        }

        private async void OnNoQRCodeDetected(object sender, EventArgs e)
        {
            await DisplayAlert("Atención", "No se detectó correctamente el valor del código QR.  Favor de volver a escanearlo.", "Ok");
            await Shell.Current.GoToAsync($"QREscanearEntrada");
        }

        protected async void OnPermitirAcceso(object sender, EventArgs e)
        {
            // Status 0 (allowed) proceeds at once. Any other status grants access only as an
            // override, apart from -2.
            if (viewModel.AccesoPermitido != 0)
            {
                var msgConfirm = string.Empty;
                if (viewModel.AccesoPermitido != -2)
                {
                    msgConfirm = "¿Desea permitir el acceso al fraccionamiento de forma manual? (Ignorar función QR)";
                }
                // Status -2 skips the confirmation dialog, so the empty msgConfirm is never shown;
                // a status such as -1 asks for confirmation first.
                var isConfirmed = viewModel.AccesoPermitido == -2 ? true : await DisplayAlert("Confirmar", msgConfirm, "Sí", "No");
                if (isConfirmed)
                {
                    OnProcederAcceso(this, viewModel.AccesoPermitido);
                }
            }
            else
            {
                OnProcederAcceso(this, viewModel.AccesoPermitido);
            }
        }

        protected async void OnRechazarAcceso(object sender, EventArgs e)
        {
            // Rejecting an allowed entry (0) needs confirmation, while any other status is
            // rejected straight away with the same alert and a return to the Accesos route.
            if (viewModel.AccesoPermitido == 0)
            {
                var isConfirmed = await DisplayAlert("Confirmar", "¿Desea rechazar el acceso al fraccionamiento a pesar de estar permitido? (Ignorar función QR)", "Sí", "No");
                if (isConfirmed)
                {
                    await DisplayAlert("Atención", "Acceso al fraccionamiento rechazado.\nRegresando al menú principal", "Ok");
                    await Shell.Current.GoToAsync($"//Accesos");
                }
            }
            else
            {
                await DisplayAlert("Atención", "Acceso al fraccionamiento rechazado.\nRegresando al menú principal", "Ok");
                await Shell.Current.GoToAsync($"//Accesos");
            }
        }

        /// <summary>
        /// The status is passed as the command parameter, so CanExecute and Execute both see the
        /// same value.
        /// </summary>
        protected void OnProcederAcceso(object sender, short accesoPermitido)
        {
            if (viewModel != null
                && viewModel.PermitirAccesoCommand.CanExecute(accesoPermitido))
            {
                viewModel.PermitirAccesoCommand.Execute(accesoPermitido);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            //Make a success sound
            PlayBeepSound();
            // Data is reloaded on every appearance, after the beep starts, not just on the first
            // one.
            if (viewModel != null
                && viewModel.GetPageDataCommand.CanExecute(null))
            {
                viewModel.GetPageDataCommand.Execute(null);
            }
        }

        public void CallOnResume()
        {
            // On resume, data is reloaded only while the no-internet panel is visible, which
            // avoids refetching a page that already loaded.
            if (viewModel != null
                && viewModel.StkNoInternetVisible
                && viewModel.GetPageDataCommand.CanExecute(null))
            {
                viewModel.GetPageDataCommand.Execute(null);
            }
        }

        /// <summary>
        /// Plays a "Scanner Success" os sound.
        /// </summary>
        private void PlayBeepSound()
        {
            // Any failure while loading or playing the sound is swallowed so the page still works
            // without audio.
            try
            {
                ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                // The resource name is LocalConstants.MANIFEST_RESOURCES_NAMESPACE followed by the
                // file name. The sound plays only if Load reports success.
                var load = player.Load(GetStreamFromFile("scannerbeep.mp3"));
                if (load)
                    player.Play();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Gets the Stream for a given sound file from the App resources.
        /// </summary>
        /// <param name="filename">The audio filename.</param>
        /// <returns>The Stream for the given sound file.</returns>
        private Stream GetStreamFromFile(string filename)
          => typeof(App).GetTypeInfo().Assembly
              .GetManifestResourceStream(LocalConstants.MANIFEST_RESOURCES_NAMESPACE + filename);

        /// <summary>
        /// ".." navigates back one level; the navigation task is not awaited.
        /// </summary>
        private void OnReintentar(object sender, EventArgs e) => Shell.Current.GoToAsync("..");
    }
}
