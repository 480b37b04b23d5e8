using com.obmevel.fenvimex.Models;
using com.obmevel.fenvimex.Security.Class;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace com.obmevel.fenvimex.Views.Login
{
    /// <summary>
    /// View model for the permission step of the login flow: both camera and storage-write must be
    /// granted before navigating to the access section.
    /// </summary>
    class CameraAccessPageViewModel: ItemViewModelParent
    {

        bool IsBusy;
        ICommand permisoCamaraCommand;
        public CameraAccessPageViewModel()
        {
            IsBusy = false;
        }

        public ICommand OnPermisoCamaraCommand =>
               permisoCamaraCommand ?? (permisoCamaraCommand = new Command(async () => await OtorgarPermisoCamara()));

        public async Task OtorgarPermisoCamara()
        {
            // A second tap while the permission dialogs are still open is ignored, so only one
            // request sequence runs at a time.
            if (!IsBusy)
            {
                try
                {

                    IsBusy = true;
                    // statusCam -->Estado del permiso
                    var statusCam = await Permissions.CheckStatusAsync<Permissions.Camera>();
                    var statusStor = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
                    //statusCam != PermissionStatus.Granted-->Si la variable statusCam no se cumple el if
                    if (statusCam != PermissionStatus.Granted)
                    {   //Se espera a que se completen las solicitudes
                        // Only ungranted permissions are requested; an already granted one is
                        // never asked again.
                        statusCam = await Permissions.RequestAsync<Permissions.Camera>();

                    }
                    if (statusStor != PermissionStatus.Granted)
                    {
                        statusStor = await Permissions.RequestAsync<Permissions.StorageWrite>();
                    }
                    //Si la variable statusCam es igual a PermissionStatus.Granted se realiza la navegación a la ruta correspondiente
                    if (statusCam == PermissionStatus.Granted && statusStor == PermissionStatus.Granted)
                    {
                        await Shell.Current.GoToAsync("//Accesos");

                    }
                    else
                    {
                        //En caso de que el permiso no este otorgado se abre la página de la aplicación para otorgar el permiso manual
                        SecurityFunctions func = new SecurityFunctions();
                        // If either permission is still missing, the user is sent to the app's
                        // system settings to grant it by hand.
                        func.OpenAppSettings();
                    }
                }
                finally
                {

                    // Reset in finally so the button works again even if a request or the
                    // navigation throws.
                    IsBusy = false;
                }
            }
        }
    }
}
