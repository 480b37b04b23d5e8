/*
 * Runs the guard's access page: each time it appears, it checks the stored session credentials and
 * the camera and storage permissions. It sends the user to the registration page or the camera
 * access page when something is missing, and otherwise asks the view model to load the page data.
 * It also deletes four fixed photo files from app data. The view model reports messages through an
 * event and a delegate, and this page shows both as alerts.
 */
using System;
using Syncfusion.XForms.Border;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.obmevel.fenvimex.Views.Guardia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Accesos : ContentPage
    {

        private AccessosViewModel viewModel;

        public Accesos()
        {
            InitializeComponent();

            // The XAML must set BindingContext to an AccessosViewModel, or the two hookups below
            // throw NullReferenceException.
            viewModel = BindingContext as AccessosViewModel;

            viewModel.DisplayAlertMessage += OnDisplayAlertMessage;
            viewModel.MostrarMensaje = OnMostrarMensaje;
        }

        /// <summary>
        /// Deletes the four fixed photo names from the app data directory, so each appearance
        /// starts without them.
        /// </summary>
        public void EraseFiles()
        {
            this.EraseFile("FOTOIDVEHICULO1.jpg");
            this.EraseFile("FOTOPLACAS1.jpg");
            this.EraseFile("FOTOIDPEATONAL1.jpg");
            this.EraseFile("FOTOGUARDIA.jpg");
        }


        void EraseFile(string nombreFoto)
        {
            // Any exception while deleting is swallowed, so one failure does not stop EraseFiles
            // from trying the remaining files.
            try
            {
                var file = System.IO.Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, nombreFoto);

                if (System.IO.File.Exists(file))
                {
                    System.IO.File.Delete(file);
                }
            }
            catch (Exception)
            {

            }


        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Not awaited, so the check runs until its first await, and then EraseFiles and
            // ClearCache run while it finishes.
            this.SendLogRequest();
            EraseFiles();
            this.ClearCache();
        }

        void ClearCache()
        {
        }

        /// <summary>
        /// Assigned to the view model's MostrarMensaje delegate, so the view model can await until
        /// the user dismisses the alert.
        /// </summary>
        private async System.Threading.Tasks.Task OnMostrarMensaje(string mensaje)
        {
            await DisplayAlert("Atención", mensaje, "Ok");
        }

        private async System.Threading.Tasks.Task SendLogRequest()
        {
            string user = string.Empty;
            string pwd = string.Empty;
            var properties = Xamarin.Forms.Application.Current.Properties;
            if(properties!=null)
            {
                if (properties.ContainsKey("fenvimexusr"))
                {
                    user = (string)properties["fenvimexusr"];
                }

                // The login keeps the password in SecureStorage, so it is read the same way
                // ExecuteFunction reads it.
                pwd = await Models.ItemViewModelParent.ObtenerPasswordSesion(properties);

                // A missing or empty user or password means there is no usable session, so the
                // user is sent to registration.
                if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(pwd))
                {
                    await Shell.Current.GoToAsync($"//Auxiliar/registrationpage");

                }
                else
                {
                    var statusCam = await Permissions.CheckStatusAsync<Permissions.Camera>();
                    var statusStorage = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();

                    // Permissions are only checked here, never requested, so any status other than
                    // Granted for either one leads to the camera access page.
                    if (statusCam == PermissionStatus.Granted && statusStorage==PermissionStatus.Granted)
                    {
                        if (viewModel != null)
                        {
                            if (viewModel.GetPageDataCommand.CanExecute(null))
                            {
                                viewModel.GetPageDataCommand.Execute(null);
                            }
                        }
                    

                    }
                    else
                    {
                        await Shell.Current.GoToAsync($"//Auxiliar/cameraaccesspage");
                    }
                }



            }

            else
            {
                await Shell.Current.GoToAsync($"//Auxiliar/registrationpage");
            }


        }

        /// <summary>
        /// Shows the alert on the application's MainPage rather than on this page, and does not
        /// await it.
        /// </summary>
        private void OnDisplayAlertMessage(object sender, string message)
        {
            var currentPage = Xamarin.Forms.Application.Current.MainPage;

            if (currentPage != null)
            {
                currentPage.DisplayAlert("Atención", message, "Ok");
            }
        }
    }
}
