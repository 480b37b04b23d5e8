using com.obmevel.fenvimex.Common;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.obmevel.fenvimex.Views.Login
{
    using com.obmevel.fenvimex.Containers;
    using com.obmevel.fenvimex.Containers.DB;
    using com.obmevel.fenvimex.DB;
    using com.obmevel.fenvimex.Models;
    using com.ObmeVel.peldenoap.CommonElements.Containers;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using Xamarin.Essentials;
    using static com.obmevel.fenvimex.Models.Usuario;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ValidationPage : ContentPage
    {
        private ValidationPageViewModel viewModel;
        string[] mensajes = { "Un momento por favor...", "Cargando datos...", "¡Preparado!" };
        public ValidationPage()
        {
            InitializeComponent();
            viewModel = new ValidationPageViewModel();
            BindingContext = viewModel;
            // This must be set before LoginCommand runs, because DoBumpAnimation invokes it
            // without a null check.
            viewModel.AnimateLogoViewHandler = new Func<Task>(AnimateLogo);
            MensajeEspera.Text = mensajes[0];
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The task is not awaited, so OnAppearing returns at once. Login starts only after the
            // fade-in finishes.
            FirstAnimation();
        }

        private async Task FirstAnimation()
        {
            await InternalAnimateLogo();
            // CanExecute is checked before Execute, so Login runs only when the command allows it.
            if (viewModel != null && viewModel.LoginCommand.CanExecute(null))
            {
                viewModel.LoginCommand.Execute(null);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the hardware back button, so the user cannot leave while
            // validation runs.
            return true;
        }

        private async Task AnimateLogo()
        {
            // This flag keeps bump animations from overlapping. A call that arrives while one is
            // still running does nothing, and leaves the flag to the running one.
            if (!viewModel.FinalizaAnimacion)
                return;
            try
            {
                // The finally block sets the flag back even if ScaleTo throws, so later bumps can
                // still run.
                if (viewModel.FinalizaAnimacion)
                {
                    viewModel.FinalizaAnimacion = false;
                    // Count indexes mensajes, which holds entries 0 to 2. Count is 3 while the log
                    // request is sent and 5 after Login ends, so at those points the label and
                    // logo stay as they are.
                    if(viewModel.Count < 3)
                    {
                        if (string.IsNullOrEmpty(MensajeEspera.Text) || MensajeEspera.Text.CompareTo(mensajes[viewModel.Count]) != 0)
                        {
                            MensajeEspera.Text = mensajes[viewModel.Count];
                        }
                        await imgMain.ScaleTo(1.3, 125, Easing.SpringOut);
                        await imgMain.ScaleTo(1, 250, Easing.BounceOut);
                    }
                }
            }
            finally
            {
                viewModel.FinalizaAnimacion = true;
            }
        }

        private async Task InternalAnimateLogo()
        {
            await Task.Delay(70);
            await imgMain.FadeTo(1, 1500);
            await this.Content.FadeTo(1, 1000, Easing.CubicIn);
            await Task.Delay(70);
        }
    }

    internal class ValidationPageViewModel : ItemViewModelParent
    {
        private const int versionAppNoSoportada = 2006;

        public string Username { get; set; }
        private string Password { get; set; }

        private int count = 0;
        public int Count => this.count;


        public bool FinalizaAnimacion { get; set; }

        public ValidationPageViewModel()
        {
            this.FinalizaAnimacion = true;
        }
        #region Commands
        private System.Windows.Input.ICommand loginCommand;

        public System.Windows.Input.ICommand LoginCommand =>
            loginCommand ?? (loginCommand = new Command(async () => await Login()));

        //Esto lo inicializa en el xaml.cs donde se mande a llamar
        public Func<Task> AnimateLogoViewHandler;

        private async Task Login()
        {
            try
            {
                //Siempre refrescarla al ingresar a la aplicación
                ItemViewModelParent.RefreshBitacora = true;

                //Obtener datos de la aplicación del DeviceID
                IDictionary<string, object> props = Xamarin.Forms.Application.Current.Properties;
                if (props != null)
                {
                    if (props.ContainsKey("fenvimexusr"))
                    {
                        String fenvimexusr = (String)props["fenvimexusr"];
                        if (!String.IsNullOrEmpty(fenvimexusr))
                        {
                            // The stored user value is passed on as the encrypted device ID before
                            // the version check runs.
                            businessLogic.GuardarIdDispositivoEncriptado(fenvimexusr);
                        }
                    }
                }
                // Count set to 1 makes the first bump show mensajes[1]. Count set to 2 makes the
                // next bump show mensajes[2].
                count = 1;
                await DoBumpAnimation();

                //Paso 1: Obtenemos las últimas versiones soportadas
                int appVersionRes = await this.CheckAppVersion();

                // ValidarVersiones has already navigated to the OS or app update page for 2027 and
                // 2026. Returning here keeps that navigation from being replaced. Every other
                // result goes on to SendLogRequest, including 2006 and -1.
                if (appVersionRes == (int)ValidateSMSCodeResult.AndroidVerNotSupported || appVersionRes == (int)ValidateSMSCodeResult.AndroidAppVerNeedsUpdate) //OS o App no soportados
                {
                    //La aplicación no es válida, por lo tanto no es necesario ir a la pantalla principal
                    return;
                }
                count = 2;
                await DoBumpAnimation();

                count = 3;
                //Paso 2: Enviar registro al servidor
                await SendLogRequest();
            }
            finally
            {
                // Count ends at 5 on every exit path, including early return and exceptions, so
                // any later bump leaves the label unchanged.
                count = 5;
            }
        }

        private async Task DoBumpAnimation()
        {
            await this.AnimateLogoViewHandler.Invoke();
        }

        private async Task<int> CheckAppVersion()
        {
            /*
             2000 - Exception
             2006 Versión de aplicación no soportada. Pero antes realizaremos el registro
             2007 Versión de aplicación desconocida. Pero antes realizaremos el registro
             2008 Versión de aplicación no encontrada. Pero antes realizaremos el registro
             2026 La app necesita actualizarse
             2027 La versión de Android ya no está soportada
             */
            int res = -1; //Failure
            bool flagLlamarServidor = true;

            //Paso 2: Verificamos la base de datos, para ver la última actualización que tenemos registrada(Y asi no saturar el servicio web con peticiones redundantes
            try
            {
                FenviMexDB db = await FenviMexDB.Instance;
                AppVersionTableDB appVersionTableDB = await db.ObtenerLimitesVersionApp(EnumPlatformType.ANDROID.ToString());
                // The cached limits are used only while RefreshUTCTime is still in the future. A
                // missing or expired row, or any exception reading it, falls through to the server
                // query.
                if (appVersionTableDB != null && appVersionTableDB.RefreshUTCTime > System.DateTime.UtcNow)
                {
                    //Paso 2.1: Validar las versiones obtenidas, informar si se presenta alguna necesidad de actualizar la app
                    res = await ValidarVersiones(appVersionTableDB.MinOsVersion, appVersionTableDB.AppVersion, appVersionTableDB.LinkStore);
                    flagLlamarServidor = false;
                }
            }
            catch (Exception)
            {
                res = -1; //Failure
                flagLlamarServidor = true;
            }

            //Paso 3: Verificamos la última versión de la aplicación. Esto lo hacemos si no hemos actualizado con corte reciente de tiempo
            if (flagLlamarServidor)
            {
                try
                {
                    if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    {
                        // With no internet the result is 2006, not 2026 or 2027, so Login still
                        // goes on to the registration or access routing.
                        return versionAppNoSoportada;
                    }

                    //Paso 1: Determinar la URL del Web Service 
                    if (businessLogic.CheckServerName() != 0)
                    {
                        // Any nonzero result from CheckServerName also gives 2006 and skips the
                        // server query.
                        return versionAppNoSoportada;
                    }

                    //Paso 4: Consulta de la última versión en el servidor
                    GeneralResult<RespuestaDatosStringContainer> lastmobileVersionResult = await this.ExecuteFunction(businessLogic.GetMobileVersion);

                    switch (lastmobileVersionResult.Res)
                    {
                        case (int)ValidateSMSCodeResult.LastMobileVersionNotFound:
                            res = versionAppNoSoportada;
                            break;
                        case (int)ValidateSMSCodeResult.MobileVersionNotSupported:
                            res = versionAppNoSoportada;
                            break;
                        case (int)ValidateSMSCodeResult.MobileVersionUnKnown:
                            res = versionAppNoSoportada;
                            break;
                        case (int)ValidateSMSCodeResult.SessionSendSessionSMSCodeException:
                            res = versionAppNoSoportada;
                            break;
                        case (int)GeneralResult<RespuestaDatosStringContainer>.ResultProcess.Success:
                            res = (int)GeneralResult<RespuestaDatosStringContainer>.ResultProcess.Success;
                            var containerArr = lastmobileVersionResult.InternalObject.ListaContenidoDatos;
                            // Versions are checked only when the server returns exactly one
                            // container. Otherwise res stays the Success code and Login continues.
                            if (containerArr != null && containerArr.Count == 1)
                            {
                                var containerapp = containerArr.First();
                                res = await ValidarVersiones(containerapp.val1, containerapp.val2, containerapp.val3);
                                if (res == (int)GeneralResult<RespuestaDatosStringContainer>.ResultProcess.Success)
                                {
                                    // Supported limits are cached for an hour, so the next starts
                                    // read them from the database instead of the server.
                                    FenviMexDB db = await FenviMexDB.Instance;
                                    await db.ActualizarLimitesVersionApp(new AppVersionTableDB
                                    {
                                        OSSystem = EnumPlatformType.ANDROID.ToString(),
                                        MinOsVersion = containerapp.val1,
                                        AppVersion = containerapp.val2,
                                        LinkStore = containerapp.val3,
                                        RefreshUTCTime = DateTime.UtcNow.AddHours(1)
                                    });
                                }
                            }
                            break;
                        default:
                            res = versionAppNoSoportada;
                            break;
                    }
                }
                catch (Exception)
                {
                    // Any exception during the server query, including one thrown inside
                    // ValidarVersiones, gives -1, which Login treats as go on.
                    res = -1;
                }
            }
            return res;
        }

        private async Task<int> ValidarVersiones(string minSupportedAndroidVersion, string currentAndroidMobileVersion, string storeLink)
        {
            string appLink = null;
            int res = 0;
            Version versionOS = DeviceInfo.Version;
            Version minOSVersion = null;
            FenviMexDB db = await FenviMexDB.Instance;

            //Paso 5: Obtenemos la última versión soportada
            //Validar versión soportada
            Single fappAndroidVer = Convert.ToSingle(currentAndroidMobileVersion);

            minOSVersion = new Version(minSupportedAndroidVersion);
            // Version compares component by component. For example, a device at 8.1 against a
            // minimum of 9.0 gives a negative result, so the OS is not supported. The
            // Version(string) constructor needs at least major.minor, so a bare "9" throws and is
            // caught by the caller.
            if (versionOS.CompareTo(minOSVersion) < 0)
            {
                Dictionary<string, string> dicParam = new Dictionary<string, string>();
                dicParam.Add("versionOS", versionOS.ToString());
                dicParam.Add("versionSupportedOS", minOSVersion.ToString());
                dicParam.Add("minSupportedAndroidVersion", minSupportedAndroidVersion);
                businessLogic.LogEvent("AndroidVerNotSupported", dicParam);

                // Deleting the cached limits makes the next start ask the server again instead of
                // reusing the row that failed.
                await db.DeleteTableAppVersion();

                res = (int)ValidateSMSCodeResult.AndroidVerNotSupported; //2027
            }
            // An unsupported OS takes precedence, so the app version is not checked and the result
            // stays 2027.
            if (res != (int)ValidateSMSCodeResult.AndroidVerNotSupported)
            {
                if (InternalConstants.CURRENT_ANDROID_VERSION < fappAndroidVer)
                {
                    Dictionary<string, string> dicParam = new Dictionary<string, string>();
                    dicParam.Add("fappAndroidVer", fappAndroidVer.ToString());
                    dicParam.Add("currentAndroidMobileVersion", currentAndroidMobileVersion);
                    businessLogic.LogEvent("AndroidAppVerNeedsUpdate", dicParam);

                    appLink = storeLink;
                    // The cache is cleared for the same reason as above, so the update state is
                    // checked against the server on the next launch.
                    await db.DeleteTableAppVersion();
                    res = (int)ValidateSMSCodeResult.AndroidAppVerNeedsUpdate; //2026
                }
            }

            if (res == (int)ValidateSMSCodeResult.AndroidAppVerNeedsUpdate)
            {
                // With no store link there is no navigation, but 2026 is still returned, so Login
                // stops and the user stays on this page.
                if (!String.IsNullOrEmpty(appLink))
                {
                    // The link is encoded so that its own ?, & and = characters stay inside the
                    // appLink query value.
                    var encodeURL = HttpUtility.UrlEncode(appLink);
                    await Shell.Current.GoToAsync("//Auxiliar/updateapppage" + "?appLink=" + encodeURL);
                }
            }
            else if(res == (int)ValidateSMSCodeResult.AndroidVerNotSupported)
            {
                await Shell.Current.GoToAsync("//Auxiliar/updateospage");
            }
            return res;
        }

        private async Task SendLogRequest()
        {

            string fenvimexusr = string.Empty;
            string fenvimexpwd = string.Empty;
            // Without camera capture the user is always sent to the no-camera page, whatever
            // credentials are stored.
            if (MediaPicker.IsCaptureSupported)
            {
                //Obtener las propiedades de la aplicación
                IDictionary<string, object> props = Xamarin.Forms.Application.Current.Properties;
                if (props != null)
                {
                    if (props.ContainsKey("fenvimexusr"))
                    {
                        fenvimexusr = (String)props["fenvimexusr"];
                    }
                    // The login keeps the password in SecureStorage, so it is read the same way
                    // ExecuteFunction reads it.
                    fenvimexpwd = await ObtenerPasswordSesion(props);

                    // Both the user and the password must be present and non-empty to reach the
                    // access area. If either is missing, the user goes to registration.
                    if (String.IsNullOrEmpty(fenvimexusr) || String.IsNullOrEmpty(fenvimexpwd))
                    {
                        await Shell.Current.GoToAsync("//Auxiliar/registrationpage");
                    }
                    else
                    {
                        await Shell.Current.GoToAsync("//Accesos");
                    }
                }
                else
                {
                    await Shell.Current.GoToAsync("//Auxiliar/registrationpage");
                }
            }
            else
            {
                await Shell.Current.GoToAsync("//Auxiliar/nocamerasupportedpage");
            }
        }

        #endregion
    }
}
