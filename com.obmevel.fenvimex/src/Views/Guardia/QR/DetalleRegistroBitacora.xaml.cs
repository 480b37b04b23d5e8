/*
 * Takes its view model from the BindingContext the XAML sets, gives it a way to show alerts,
 * copies the images it announces onto the logo and the three photo buttons, and asks it for the
 * record's data each time the page appears.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    /// <summary>
    /// Read-only detail of the log record the list handed over (RegistroBitacora), with
    /// thumbnails of its photos; a thumbnail opens RevisarFotoBitacora.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetalleRegistroBitacora : ContentPage
    {
        private DetalleRegistroBitacoraViewModel viewModel;

        public DetalleRegistroBitacora()
        {
            InitializeComponent();
            // InitializeComponent must run first, because the view model comes from the
            // BindingContext the XAML assigns; the as cast gives null for any other type.
            this.viewModel = base.BindingContext as DetalleRegistroBitacoraViewModel;

            this.viewModel.MostrarMensaje = OnMostrarMensaje;
            this.viewModel.UpdatedFraccImage += OnUpdatedFraccImage;
            // Each photo event replaces its button's image with the one the view model sends.
            this.viewModel.UpdatedFotoIDVehiculo += (sender, img) => ButtonFotoIdVehiculo.ImageSource = img;
            this.viewModel.UpdatedFotoPlacas += (sender, img) => ButtonFotoPlacas.ImageSource = img;
            this.viewModel.UpdatedFotoIDPeatonal += (sender, img) => ButtonFotoIdPeatonal.ImageSource = img;
        }

        private async Task OnMostrarMensaje(string mensaje)
        {
            await DisplayAlert("Atención", mensaje, "Ok");
        }

        private void OnUpdatedFraccImage(object sender, EventArgs e)
        {
            // When there is no image or no source, the logo keeps what it already shows.
            if (this.viewModel.imgFraccSeleccionado != null && this.viewModel.imgFraccSeleccionado.Source != null)
            {
                this.condoImageLogo.Source = this.viewModel.imgFraccSeleccionado.Source;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, including on return from another page, and only when the
            // command allows it.
            if (viewModel != null && viewModel.GetPageDataCommand.CanExecute(null))
                viewModel.GetPageDataCommand.Execute(null);
        }

        private async void OnRegresar(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("..");
        }
    }
}
