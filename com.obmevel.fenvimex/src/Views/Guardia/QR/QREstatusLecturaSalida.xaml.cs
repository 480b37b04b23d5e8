/*
 * Shows the result of reading an exit QR code as a Shell page, using the view model that XAML sets
 * as BindingContext. The page asks the view model to load data each time it appears. View-model
 * events drive navigation: to an additional-data page with the scanned code, or back to scanning
 * after an alert. Buttons forward to view-model commands or navigate directly.
 */
using System;
using com.obmevel.fenvimex.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QREstatusLecturaSalida : ContentPage
	{
        private QREstatusLecturaSalidaViewModel viewModel;

        public QREstatusLecturaSalida()
		{
            InitializeComponent();
            // Must be a QREstatusLecturaSalidaViewModel here, or the event subscriptions below
            // throw on null.
            viewModel = BindingContext as QREstatusLecturaSalidaViewModel;
            viewModel.MostrarPaginaDatosAdicionales += OnMostrarPaginaDatosAdicionales;
            viewModel.NoQRCodeDetected += OnNoQRCodeDetected;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs again on every reappearance, so returning from another page reloads data.
            if (viewModel != null
                && viewModel.GetPageDataCommand.CanExecute(null))
            {
                viewModel.GetPageDataCommand.Execute(null);
            }
        }

        private async void OnMostrarPaginaDatosAdicionales(object sender, string codigoQR)
        {
            // Escaping keeps characters such as & or ? in the code from breaking the query string.
            await Shell.Current.GoToAsync($"QRDatosSalidaAdicionales?token={Uri.EscapeDataString(codigoQR)}");
        }

        private async void OnNoQRCodeDetected(object sender, EventArgs e)
        {
            await DisplayAlert("Atención", "No se detectó correctamente el valor del código QR.  Favor de volver a escanearlo.", "Ok");
            // Sends the guard back to scanning only after the alert is dismissed.
            await Shell.Current.GoToAsync("QREscanearSalida");
        }

        private void OnPermitirAcceso(object sender, EventArgs e)
        {
            if (viewModel.PermitirAccesoCommand.CanExecute(null))
            {
                viewModel.PermitirAccesoCommand.Execute(null);
            }
        }

        private async void OnCancelar(object sender, EventArgs e)
        {
            if (await DisplayAlert("Confirmar", "¿Desea cancelar el proceso y regresar al menú principal?", "Sí", "No"))
            {
                // The absolute route resets the navigation stack to the main menu.
                await Shell.Current.GoToAsync("//Accesos");
            }
        }

        private void OnReintentar(object sender, EventArgs e) => Shell.Current.GoToAsync("..");
        /// <summary>
        /// Returning true blocks the hardware back button.
        /// </summary>
        protected override bool OnBackButtonPressed() { return true; }
    }
}
