/*
 * Xamarin.Forms page that creates and binds its own view model, runs the username command each
 * time it appears if allowed, cancels the view model's token source when leaving, and shows the
 * view model's messages as alert dialogs.
 */
using Xamarin.Forms;

namespace com.obmevel.fenvimex.Views.Login
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class RegistrationPage : ContentPage
    {
        private RegistrationPageViewModel viewModel;
        public RegistrationPage()
        {
            InitializeComponent();
            viewModel = new RegistrationPageViewModel();
            BindingContext = viewModel;
            // Routes the view model's alert text to this page's dialog.
            viewModel.DisplayAlertMessage += OnDisplayAlertMessage;

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // CanExecute guards against running the command while it reports itself unavailable.
            if (viewModel != null && viewModel.EstablishUsernameCommand.CanExecute(null))
            {
                viewModel.EstablishUsernameCommand.Execute(null);
            }


        }
        protected override void OnDisappearing()
        {
            // Cancela la tarea en segundo plano si aun esta corriendo.
            if (viewModel.Cts != null && !viewModel.Cts.IsCancellationRequested)
            {
                // Cancellation is requested only once, and only when a source exists.
                viewModel.Cts.Cancel();
            }

            base.OnDisappearing();
        }

        private void OnDisplayAlertMessage(object sender, string message)
        {
            // The dialog's task is not awaited, so this handler returns before the user dismisses
            // it.
            DisplayAlert("Atención", message, "Ok");
        }


    }
}
