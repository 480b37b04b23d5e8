// Stand-in for the Android head (004, not built here) and the phone: Init does what the head's start-up
// does (Forms.Init, the platform's DependencyService implementations) and sets the phone's state; the
// host then shows and answers what the phone shows outside the app's pages (alerts, opened links, the
// app's settings) and keeps the log the phone's analytics and crash reports would send.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.obmevel.fenvimex.FileManagement.Interface;
using com.obmevel.fenvimex.FireBaseLog.Interface;
using com.obmevel.fenvimex.ImageManipulation.Interface;
using com.obmevel.fenvimex.KeyboardManager.Interface;
using com.obmevel.fenvimex.Security.Interface;
using Syncfusion.Licensing;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace fenvimex.Host
{
    /// <summary>
    /// An alert or action sheet the app shows; answered by one of its buttons.
    /// </summary>
    public class HostAlert
    {
        internal AlertArguments Alerta;
        internal ActionSheetArguments Hoja;

        public string Title { get; internal set; }
        public string Message { get; internal set; }
        /// <summary>
        /// Button texts in screen order (for an alert: accept, then cancel).
        /// </summary>
        public IReadOnlyList<string> Buttons { get; internal set; }
        /// <summary>
        /// The button it was answered with; null while pending.
        /// </summary>
        public string Answer { get; internal set; }

        public override string ToString() =>
            $"[{Title}] {Message} [{string.Join("] [", Buttons)}]";
    }

    public static class HostPlatform
    {
        static readonly object candado = new object();
        static readonly object suscriptor = new object();
        static readonly List<HostAlert> alertas = new List<HostAlert>();
        static bool suscrito;

        public static string DataFolder { get; private set; }

        /// <summary>
        /// The oldest alert not answered yet (the one on top for the user), or null.
        /// </summary>
        public static HostAlert PendingAlert
        {
            get { lock (candado) return alertas.FirstOrDefault(a => a.Answer == null); }
        }

        public static bool KeyboardVisible { get; set; }

        /// <summary>
        /// One line each time the phone shows something outside the app's pages: an alert, an opened
        /// link, the app's settings, a licence warning, a failure of the app.
        /// </summary>
        public static event EventHandler<string> Notice;

        /// <summary>
        /// Starts the phone: Xamarin.Forms' platform, the app's platform services and the device state,
        /// with the data folder given (created if missing). Called again, it restarts the phone with new
        /// options: pending alerts are dropped. The app's SQLite file is not moved: it follows
        /// LocalApplicationData (XDG_DATA_HOME).
        /// </summary>
        public static void Init(string dataFolder, DeviceOptions options = null)
        {
            options = options ?? new DeviceOptions();
            Directory.CreateDirectory(dataFolder);
            lock (candado)
            {
                DataFolder = Path.GetFullPath(dataFolder);
                alertas.Clear();
                KeyboardVisible = false;
            }

            DeviceState.AppDataDirectory = DataFolder;
            DeviceState.NetworkAccess = options.NoNetwork ? NetworkAccess.None : NetworkAccess.Internet;
            DeviceState.CameraPresent = !options.NoCamera;
            DeviceState.PermissionsGranted = !options.PermissionsDenied;
            DeviceState.OsVersion = options.OsVersion;
            DeviceState.Model = options.Model;
            DeviceState.Location = options.Location;
            DeviceState.CameraPicture = options.CameraPicture;
            DeviceState.ScannerPicture = options.ScannerPicture;
            Red.Conectar();

            Device.PlatformServices = new FormsPlatform();
            Device.Info = new DimensionesPantalla();
            Device.SetIdiom(TargetIdiom.Phone);

            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            DependencyService.RegisterSingleton<IDeserializer>(new PropertyStore());
            DependencyService.RegisterSingleton<ISecurityFunctions>(new SecurityFunctionsHost());
            DependencyService.RegisterSingleton<IImageResizerFunctions>(new ImageResizerHost());
            DependencyService.RegisterSingleton<IFileManagementFunctions>(new FileManagementHost());
            DependencyService.RegisterSingleton<IForceKeyboardDismissalService>(new KeyboardHost());
            DependencyService.RegisterSingleton<IFirebaseAnalyticsService>(new FirebaseAnalyticsHost());
            DependencyService.RegisterSingleton<IFirebaseCrashlyticsService>(new FirebaseCrashlyticsHost());
            DependencyService.RegisterSingleton<IImageCapture>(new ImageCaptureHost());

            if (!suscrito)
            {
                suscrito = true;
                MessagingCenter.Subscribe<Page, AlertArguments>(suscriptor, Page.AlertSignalName, (pagina, a) =>
                    Mostrar(new HostAlert
                    {
                        Alerta = a,
                        Title = a.Title,
                        Message = a.Message,
                        Buttons = new[] { a.Accept, a.Cancel }.Where(b => b != null).ToList(),
                    }));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(suscriptor, Page.ActionSheetSignalName, (pagina, a) =>
                    Mostrar(new HostAlert
                    {
                        Hoja = a,
                        Title = a.Title,
                        Message = null,
                        Buttons = (a.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { a.Destruction, a.Cancel }).Where(b => b != null).ToList(),
                    }));
                DeviceState.LinkOpened += (s, uri) => Avisar("Enlace abierto: " + uri);
                SyncfusionLicenseProvider.LicenseWarningShown += (s, aviso) => Avisar("Aviso de licencia: " + aviso);
            }
        }

        static void Mostrar(HostAlert alerta)
        {
            lock (candado)
                alertas.Add(alerta);
            Avisar("Alerta: " + alerta);
        }

        /// <summary>
        /// Answers the pending alert with one of its buttons (compared ignoring case); the code that
        /// waits for it goes on. False when no alert is pending or it has no such button.
        /// </summary>
        public static bool AnswerAlert(string button)
        {
            HostAlert alerta = PendingAlert;
            string elegido = alerta?.Buttons.FirstOrDefault(b => string.Equals(b, button?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (elegido == null)
                return false;
            lock (candado)
                alerta.Answer = elegido;
            if (alerta.Alerta != null)
                alerta.Alerta.SetResult(elegido == alerta.Alerta.Accept);
            else
                alerta.Hoja.SetResult(elegido);
            return true;
        }

        /// <summary>
        /// The user grants the camera, storage and location permissions in the phone's settings.
        /// </summary>
        public static void GrantPermissions() => DeviceState.PermissionsGranted = true;

        internal static void OpenAppSettings()
        {
            Avisar("Se abrió la configuración de la aplicación");
        }

        /// <summary>
        /// An exception the app left unhandled on the main thread (the phone would close the app).
        /// </summary>
        internal static void ReportCrash(Exception e)
        {
            WriteLog(e.ToString());
            Avisar("La aplicación falló: " + e.GetType().Name + ": " + e.Message);
        }

        public static void WriteLog(string linea)
        {
            lock (candado)
            {
                if (DataFolder != null)
                    File.AppendAllText(Path.Combine(DataFolder, "host.log"), DateTime.Now.ToString("s") + " " + linea + Environment.NewLine);
            }
        }

        static void Avisar(string aviso)
        {
            WriteLog(aviso);
            Notice?.Invoke(null, aviso);
        }
    }
}
