/*
 * Shows a list of guards and turns its view model's alerts into dialogs. The constructor builds
 * the page, reads the view model from the binding context and connects both alert channels. Each
 * time the page appears, the view model's data command runs again if it reports it can execute.
 * Cancel navigates to the "//Accesos" route.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using com.obmevel.fenvimex.Models;

namespace com.obmevel.fenvimex.Views.Guardia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeleccionarGuardia : ContentPage
    {

        SeleccionarGuardiaViewModel viewModel;

        public SeleccionarGuardia()
        {
            InitializeComponent();
            listaGuardias.ItemTemplate = LoadDataTemplate();
            // Read after InitializeComponent because any BindingContext declared in the XAML is
            // applied there.
            viewModel = BindingContext as SeleccionarGuardiaViewModel;

            viewModel.DisplayAlertMessage += OnDisplayAlertMessage;
            viewModel.MostrarMensaje = OnMostrarMensaje;
        }

        void OnCancelar(object sender, EventArgs e)
        {
            Shell.Current.GoToAsync("//Accesos");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (viewModel != null && viewModel.GetPageDataCommand.CanExecute(null))
            {
                viewModel.GetPageDataCommand.Execute(null);
            }
        }

        private void OnDisplayAlertMessage(object sender, string message)
        {
            // The event path shows the dialog on the application's main page and does nothing when
            // there is none.
            Application.Current.MainPage?.DisplayAlert("Atención", message, "Ok");
        }

        /// <summary>
        /// Returning the Task lets the view model await the user's dismissal of this page's dialog.
        /// </summary>
        private async Task OnMostrarMensaje(string mensaje)
        {
            await DisplayAlert("Atención", mensaje, "Ok");
        }

        private void Handle_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
        }

        public void OnDelete(object sender, EventArgs e)
        {
            var m = (MenuItem)sender;
            // The dialog text is the tapped menu item's CommandParameter followed by the fixed
            // suffix.
            DisplayAlert("Delete Context Action", m.CommandParameter + " delete context action", "OK");
        }
    }
}
