/*
 * Drives a form that registers a guard: a photo saved as FOTOGUARDIA.jpg in the app data directory
 * by the TomarFoto page, plus a first name, two surnames and a corporation typed by the user.
 * GetPageDataCommand shows either a resized preview of that file or an icon placeholder.
 * RegistrarDatosCommand reloads the photo, validates every field into a bit mask and sends the
 * guard through RegistrarDatos. On success it deletes the photo, rebuilds the local guard table
 * from the server's list, makes the new guard the active one if none is stored, and navigates
 * back. Server result codes become user messages through the page-supplied MostrarMensaje
 * delegate.
 */
using com.obmevel.fenvimex.Common;
using com.obmevel.fenvimex.Containers;
using com.obmevel.fenvimex.ImageManipulation.Class;
using com.obmevel.fenvimex.KeyboardManager.Class;
using com.obmevel.fenvimex.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using com.obmevel.fenvimex.Containers.DB;
using com.obmevel.fenvimex.DB;
using com.obmevel.SharedElementsNetCore.Global;

namespace com.obmevel.fenvimex.Views.Guardia
{
    #region ViewModel
    /// <summary>
    /// Holds the form state. IsBusy and the two photo byte arrays are shared between the command
    /// handlers, and two Application.Current.Properties keys carry the table name and the active
    /// guard between screens.
    /// </summary>
    public class AgregarGuardiaViewModel: ItemViewModelParent
    {
        /// <summary>
        /// The property setters raise PropertyChanged only when a value changes, and all these
        /// flags already start false, so these assignments raise no notifications.
        /// </summary>
        public AgregarGuardiaViewModel()
        {
            IsBusy = false;
            MostrarErrorFoto = MostrarErrorNombre = MostrarErrorApellidoPaterno = MostrarErrorApellidoMaterno = MostrarErrorCorporacion = false;
        }

        /// <summary>
        /// These command fields stay null until their properties are first read. After that the
        /// same instance is returned, so bindings keep one command each.
        /// </summary>
        ICommand agregarFotoCommand;
        ICommand registrarDatosCommand;
        ICommand cancelarRegistroCommand;
        ImageSource imgSrc;
        ICommand getPageDataCommand;

        /// <summary>
        /// The page assigns this asynchronous callback to show text to the user. Every validation
        /// and server message goes through it, and it is invoked without a null check, so it must
        /// be set before any command runs.
        /// </summary>
        public Func<string, Task> MostrarMensaje;        
        /// <summary>
        /// Raised by CancelarRegistro with the view model as sender and null arguments. The
        /// subscriber decides how the form closes.
        /// </summary>
        public EventHandler CancelarProceso;


        public ICommand CancelarRegistroCommand
        {
            get
            {
                return cancelarRegistroCommand ?? (cancelarRegistroCommand = new Command(() => CancelarRegistro()));
            }
        }
        public ICommand AgregarFotoCommand
        {
            get
            {
                // Command takes a synchronous action, so the async lambda starts AgregarFoto and
                // Execute returns before the navigation finishes.
                return agregarFotoCommand ?? (agregarFotoCommand = new Command(async () => await AgregarFoto()));
            }
        }
        public ICommand RegistrarDatosCommand
        {
            get
            {
                // Execute returns before registration finishes, so a second tap can arrive
                // mid-save. PreRegistrarDatos ignores it while IsBusy is true.
                return registrarDatosCommand ?? (registrarDatosCommand = new Command(async () => await PreRegistrarDatos()));
            }
        }
        /// <summary>
        /// Set back to null by the ImgSrc setter whenever a different preview is assigned. No
        /// change notification is raised for it.
        /// </summary>
        public ImageSource TempImgSrc { get; set; }
        /// <summary>
        /// Raw bytes of FOTOGUARDIA.jpg, reloaded on every save attempt. ValidarDatos reports bit 1
        /// when either photo array is null.
        /// </summary>
        public byte[] NormalPhotoArray { get; set; }
        /// <summary>
        /// Resized copy of NormalPhotoArray. It is Base64-encoded into the local row and also sent
        /// with the container.
        /// </summary>
        public byte[] SmallPhotoArray { get; set; }
        /// <summary>
        /// Re-entry guard for saving. It is set at the start of PreRegistrarDatos and reset in its
        /// finally block, and RegistrarDatos also resets it early on any non-OK result.
        /// </summary>
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    OnPropertyChanged(nameof(IsBusy));
                }
            }
        }
        private bool isBusy;

        /// <summary>
        /// ValidarDatos sets this flag when a photo is missing, and AgregarFoto clears it before
        /// going to capture.
        /// </summary>
        public bool MostrarErrorFoto
        {
            get => mostrarErrorFoto;
            set
            {
                if (mostrarErrorFoto == value)
                    return;

                mostrarErrorFoto = value;
                OnPropertyChanged(nameof(MostrarErrorFoto));
            }
        }
        bool mostrarErrorFoto;
        /// <summary>
        /// ValidarDatos sets this when the first name is null, empty or whitespace.
        /// </summary>
        public bool MostrarErrorNombre
        {
            get => mostrarErrorNombre;
            set
            {
                if (mostrarErrorNombre == value)
                    return;

                mostrarErrorNombre = value;

                OnPropertyChanged(nameof(MostrarErrorNombre));

            }
        }
        bool mostrarErrorNombre;
        /// <summary>
        /// ValidarDatos sets this when the paternal surname is null, empty or whitespace.
        /// </summary>
        public bool MostrarErrorApellidoPaterno
        {
            get => mostrarErrorApellidoPaterno;
            set
            {
                if (mostrarErrorApellidoPaterno == value)
                    return;

                mostrarErrorApellidoPaterno = value;
                OnPropertyChanged(nameof(MostrarErrorApellidoPaterno));

            }
        }
        bool mostrarErrorApellidoPaterno;

        /// <summary>
        /// ValidarDatos sets this when the maternal surname is null, empty or whitespace.
        /// </summary>
        public bool MostrarErrorApellidoMaterno
        {
            get => mostrarErrorApellidoMaterno;
            set
            {
                if (mostrarErrorApellidoMaterno == value)
                    return;

                mostrarErrorApellidoMaterno = value;
                OnPropertyChanged(nameof(MostrarErrorApellidoMaterno));

            }
        }
        bool mostrarErrorApellidoMaterno;
        /// <summary>
        /// ValidarDatos sets this when the corporation is null, empty or whitespace.
        /// </summary>
        public bool MostrarErrorCorporacion
        {
            get => mostrarErrorCorporacion;
            set
            {
                if (mostrarErrorCorporacion == value)
                    return;

                mostrarErrorCorporacion = value;
                OnPropertyChanged(nameof(MostrarErrorCorporacion));

            }
        }
        bool mostrarErrorCorporacion;

        /// <summary>
        /// The preview bound by the page. The setter compares references, so assigning a new source
        /// built from the same file still notifies.
        /// </summary>
        public ImageSource ImgSrc
        {
            get
            {

                return imgSrc;
            }
            set
            {
                if (imgSrc == value)
                {
                    return;
                }
                imgSrc = value;
                TempImgSrc = null;
                OnPropertyChanged(nameof(ImgSrc));
            }
        }
        public string nombrePila;
        /// <summary>
        /// Bound first name. If it contains "N/D" or equals "ND" ignoring case, PreRegistrarDatos
        /// replaces it with "N/D" before saving.
        /// </summary>
        public string NombrePila
        {
            get { return nombrePila; }

            set
            {
                if (nombrePila == value)
                {
                    return;
                }
                nombrePila = value;
                OnPropertyChanged("NombrePila");
            }
        }


        string apellidoPaterno;
        public string ApellidoPaterno
        {
            get { return apellidoPaterno; }
            set
            {
                if (apellidoPaterno == value)
                {
                    return;
                }
                apellidoPaterno = value;
                OnPropertyChanged("ApellidoPaterno");
            }
        }

        string apellidoMaterno;
        public string ApellidoMaterno
        {
            get { return apellidoMaterno; }
            set
            {
                if (apellidoMaterno == value)
                {
                    return;
                }
                apellidoMaterno = value;
                OnPropertyChanged("ApellidoMaterno");
            }
        }

        string nombreCorporacion;
        public string NombreCorporacion
        {
            get { return nombreCorporacion; }
            set
            {
                if (nombreCorporacion == value)
                {
                    return;
                }
                nombreCorporacion = value;
                OnPropertyChanged("NombreCorporacion");
            }
        }
        #region Despacho
        /// <summary>
        /// Virtual so a derived view model can replace the refresh. ExecuteRefresh runs
        /// synchronously on the calling thread.
        /// </summary>
        public virtual ICommand GetPageDataCommand
        {
            get
            {
                return getPageDataCommand ?? (getPageDataCommand = new Command(ExecuteRefresh));
            }
        }
        private void ExecuteRefresh()
        {
            // The same file name is used by LoadImageFile, EraseFiles and the tipoImagen route
            // parameter in AgregarFoto, so the capture page and this form meet at this path.
            FileInfo fileInfo = new FileInfo(Path.Combine(FileSystem.AppDataDirectory, "FOTOGUARDIA.jpg"));

            if (fileInfo.Exists)
            {
                ImageResizerFunctions imageResizerFunctions = new ImageResizerFunctions();

                var dataFile = LoadImageFile("FOTOGUARDIA.jpg");

                // The preview shows the resized bytes, the same resizing that produces
                // SmallPhotoArray when saving.
                dataFile = imageResizerFunctions.ResizeProfileImage(dataFile);

                // The factory lambda builds a fresh MemoryStream over the captured bytes on each
                // call, so the image source can reopen the stream.
                ImgSrc=ImageSource.FromStream(() => { return new MemoryStream(dataFile); });                
            }
            else
            {
                // Shown when no photo file exists yet, for example on first entry or after a
                // successful save has deleted the file.
                var fontImageSource = new FontImageSource();

                fontImageSource.Glyph = "\uE76D";
                fontImageSource.FontFamily = "Sync FontIcons.ttf#";
                fontImageSource.Size = 30;
                fontImageSource.Color = Color.FloralWhite;

                ImgSrc = fontImageSource;
            }
        }

        /// <summary>
        /// Does nothing when the device cannot capture. Otherwise it clears the photo error and
        /// navigates to the TomarFoto route, which receives FOTOGUARDIA as its image type.
        /// </summary>
        async Task AgregarFoto()
        {

            if (MediaPicker.IsCaptureSupported)
            {
                if (MostrarErrorFoto)
                {
                    MostrarErrorFoto = false;
                }
                if (MediaPicker.IsCaptureSupported)
                {
                    try
                    {
                        // Navigation exceptions are swallowed, so a failed navigation leaves the
                        // form as it was with no message.
                        await Shell.Current.GoToAsync("TomarFoto?tipoImagen=FOTOGUARDIA");
                    }
                    catch (Exception)
                    {
                    }

                }
                else
                {

                    // Checks the camera and storage-write permissions. If either is not granted,
                    // the user is told to enable them and is sent to the //Accesos route.
                    var statusCam = await Permissions.CheckStatusAsync<Permissions.Camera>();
                    var statusStorageWrite = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();

                    if (statusCam != PermissionStatus.Granted || statusStorageWrite != PermissionStatus.Granted)
                    {
                        await MostrarMensajeError("La app no tiene permisos para usar la cámara y el espacio de almacenamiento.\nPor favor active los permisos correspondientes.");
                        await Shell.Current.GoToAsync("//Accesos");
                    }                    
                }
            }
        }

        /// <summary>
        /// Returns 0 when all data is present, otherwise an OR of flags: photo 1, first name 2,
        /// paternal surname 4, maternal surname 8, corporation 16. For example, a missing photo and
        /// maternal surname give 1 | 8 = 9. With ponerMarcas false, only the mask is computed and
        /// no error flag changes.
        /// </summary>
        internal int ValidarDatos(bool ponerMarcas = true)
        {
            int resV = 0;

            if (NormalPhotoArray == null || SmallPhotoArray==null)
            {
                if (ponerMarcas)
                {
                    MostrarErrorFoto = true;
                }
                resV = 1;
            }

            // Trim catches values that are only spaces, so "   " counts as missing. The
            // IsNullOrEmpty check runs first, so Trim is never called on null.
            if (string.IsNullOrEmpty(NombrePila) || string.IsNullOrEmpty(NombrePila.Trim()))
            {
                if (ponerMarcas)
                {
                    MostrarErrorNombre = true;
                }
                resV |= 2;
            }

            if (string.IsNullOrEmpty(ApellidoPaterno) || string.IsNullOrEmpty(ApellidoPaterno.Trim()))
            {
                if (ponerMarcas)
                {
                    MostrarErrorApellidoPaterno = true;
                }
                resV |= 4;
            }

            if (string.IsNullOrEmpty(ApellidoMaterno) || string.IsNullOrEmpty(ApellidoMaterno.Trim()))
            {
                if (ponerMarcas)
                {
                    MostrarErrorApellidoMaterno = true;
                }
                resV |= 8;
            }


            if (string.IsNullOrEmpty(NombreCorporacion) || string.IsNullOrEmpty(NombreCorporacion.Trim()))
            {
                if (ponerMarcas)
                {
                    MostrarErrorCorporacion = true;
                }
                resV |= 16;
            }
            return resV;
        }

        /// <summary>
        /// Runs the whole save: reload the photo, validate, normalize "N/D" values, register on the
        /// server, clean up, rebuild the local table, set the active guard, and go back. If IsBusy
        /// is already true, the call does nothing.
        /// </summary>
        async Task PreRegistrarDatos()
        {
            string idGuardiaActivo = string.Empty;

            if (!IsBusy)
            {
                try
                {
                    #region Common functions

                    IsBusy = true;

                    // Hides the on-screen keyboard before the form is processed.
                    new ForceKeyboardDismissalService().DismissKeyboard();

                    // The photo is read from disk on each attempt, so a picture taken since the
                    // last try is used. If the file is missing, NormalPhotoArray becomes null and
                    // SmallPhotoArray keeps whatever it held before.
                    NormalPhotoArray = LoadImageFile("FOTOGUARDIA.jpg");



                    if (NormalPhotoArray != null)
                    {
                        ImageResizerFunctions resizerFunctions = new ImageResizerFunctions();

                        SmallPhotoArray = resizerFunctions.ResizeProfileImage(NormalPhotoArray);
                    }

                    #endregion Common functions

                    #region Fields validation

                    // Raises the error flags for the missing fields, as ponerMarcas defaults to
                    // true.
                    var valRes = ValidarDatos();
                    
                    #endregion Fields validation 

                    #region Server side validation
                    if (valRes == 0)
                    {
                        #region Saving process

                        // Values are uppercased before matching, so "n/d", "Sin n/d" and "nd" all
                        // become "N/D", while "NDX" is kept as typed.
                        if (NombrePila.ToUpper().Contains("N/D") || NombrePila.ToUpper().CompareTo("ND") == 0)
                        {
                            nombrePila = "N/D";
                        }
                        if (ApellidoPaterno.ToUpper().Contains("N/D") || ApellidoPaterno.ToUpper().CompareTo("ND") == 0)
                        {
                            ApellidoPaterno = "N/D";
                        }
                        if (ApellidoMaterno.ToUpper().Contains("N/D") || ApellidoMaterno.ToUpper().CompareTo("ND") == 0)
                        {
                            ApellidoMaterno = "N/D";
                        }

                        if (NombreCorporacion.ToUpper().Contains("N/D") || NombreCorporacion.ToUpper().CompareTo("ND") == 0)
                        {
                            NombreCorporacion = "N/D";
                        }

                        // Only the small photo is encoded. The full-size bytes travel in the
                        // container instead.
                        string cadenaB64 = Convert.ToBase64String(SmallPhotoArray);


                        GuardiaTableDB guardia = new GuardiaTableDB();
                  

                        // "N" formatting gives 32 hex digits with no hyphens. This id is also
                        // stored as the active guard when none is set.
                        guardia.IDGuardia = Guid.NewGuid().ToString("N");


                        guardia.Nombre = NombrePila;

                        guardia.ApellidoPaterno = ApellidoPaterno;
                        guardia.ApellidoMaterno = ApellidoMaterno;


                        guardia.Corporacion = NombreCorporacion;
                        guardia.SmallProfilePicture64B = cadenaB64;
                        // CopyFrom fills the container from the row, and the two byte arrays are
                        // set afterwards so both photo sizes are sent.
                        GuardiasContainer guardiaacont = new GuardiasContainer();
                        guardiaacont.CopyFrom(guardia);
                        guardiaacont.MiniFotoGuardia = SmallPhotoArray;
                        guardiaacont.FotoGuardia = NormalPhotoArray;

                        // valRes is reused for the server code. Only a zero result leads to
                        // cleanup and reload, and RegistrarDatos has already shown any error
                        // message.
                        valRes = await RegistrarDatos(guardiaacont);

                        if (valRes == 0)
                        {
                            // Deleting the photo means the next GetPageDataCommand shows the
                            // placeholder instead of this guard's picture.
                            EraseFiles();
                            #region Reload

                            var db = await FenviMexDB.Instance;


                            // CargarDatosGuardias shows its own message for any failure code, so
                            // this block only decides what happens to local data.
                            GeneralResult<List<GuardiasContainer>> intres = await CargarDatosGuardias();

                            // On a result of -2 the local guard table is emptied without
                            // reloading.
                            if (intres.Res == -2)
                            {
                                #region Error locals
                                await db.BorrarTodosRegistrosGuardias();
                                #endregion Error locals
                            }
                            else if (intres.Res == 0)
                            {
                                // The local table is replaced only when the server returned at
                                // least one guard. An empty or null list leaves the existing local
                                // rows untouched.
                                if (intres.InternalObject != null && intres.InternalObject.Count > 0)
                                {
                                    int r = await db.BorrarTodosRegistrosGuardias();

                                    // Rows are rewritten only if the delete reported a
                                    // non-negative count.
                                    if (r >= 0)
                                    {
                                        foreach (var item in intres.InternalObject)
                                        {
                                            // Copies each server record into a local row. A null
                                            // mini photo is stored as a null Base64 string.
                                            GuardiaTableDB guardiadb = new GuardiaTableDB()
                                            {
                                                IDGuardia = item.IdGuardia,
                                                Nombre = item.Nombre,
                                                ApellidoPaterno = item.ApellidoPaterno,
                                                ApellidoMaterno = item.ApellidoMaterno,
                                                Corporacion = item.Corporacion,
                                                SmallProfilePicture64B = item.MiniFotoGuardia == null ? null : Convert.ToBase64String(item.MiniFotoGuardia)
                                            };

                                            await db.GuardadRegistroGuardia(guardiadb);
                                        }
                                    }
                                }
                            }
                            // The new guard becomes active only when the "fenvimexguardiaactivo"
                            // key is absent or holds an empty value. An existing active guard is
                            // kept.
                            var propiedades = Application.Current.Properties;

                            if (propiedades != null)
                            {
                                if (propiedades.ContainsKey("fenvimexguardiaactivo"))
                                {
                                    idGuardiaActivo = (string)propiedades["fenvimexguardiaactivo"];
                                }

                                if (string.IsNullOrEmpty(idGuardiaActivo))
                                {
                                    propiedades["fenvimexguardiaactivo"] = guardia.IDGuardia;

                                    // Writes the properties dictionary to storage so the active
                                    // guard survives a restart.
                                    await Application.Current.SavePropertiesAsync();
                                }
                            }
                            #endregion Reload
                            // Relative navigation back to the page that opened this form.
                            await Shell.Current.GoToAsync("..");
                        
                        }
                        #endregion Saving process
                    }
                    else
                    {
                        string valP;

                        // Chooses the message from the mask. Exactly 1 asks only for the photo.
                        // Any larger value with bit 1 set (for example 9) asks for the missing
                        // data and the photo. Otherwise (for example 6 = name and paternal
                        // surname) it asks only for the missing data and suggests typing "N/D".
                        if (valRes == 1)
                        {
                            valP = "Favor de tomar su fotografía.";
                        }
                        else if (valRes > 1 && (valRes & 1) == 1)
                        {
                            valP = "Favor de completar los datos faltantes.\nSi desconoce el dato escriba 'N/D'\nNo olvide también tomar su fotografía.";
                        }
                        else
                        {
                            valP = "Favor de completar los datos faltantes.\nSi desconoce el dato escriba 'N/D'";
                        }
                        // Cleared before awaiting the message so the form is usable while the
                        // message is shown. The finally block clears it again on every path.
                        IsBusy = false;
                        await MostrarMensaje(valP);
                    }
                }
                finally
                {
                    IsBusy = false;
                }
                #endregion Server side validation
            }
        }
        /// <summary>
        /// Reads the table name from "fenvimextabla", using an empty string when the key is
        /// missing, then asks the business logic for the guard list. Each failure code gets a user
        /// message. OK and NO_DATA_FOUND stay silent. A device that is no longer authorized also
        /// has its stored credentials cleared and is sent to //Accesos. The result is returned
        /// unchanged so the caller can act on the code.
        /// </summary>
        private async Task<GeneralResult<List<GuardiasContainer>>> CargarDatosGuardias()
        {
            string nombreTabla = string.Empty;

            var propiedades = Application.Current.Properties;
            if (propiedades != null && propiedades.ContainsKey("fenvimextabla"))
            {

                nombreTabla = (string)propiedades["fenvimextabla"];
            }


            var finalRes = await ExecuteFunction(businessLogic.CargarDatosGuardias, nombreTabla);


            switch (finalRes.Res)
            {
                case GlobalConstants.SERVER_CONNECTION_TIMEOUT:
                    await MostrarMensajeError("No se puede contactar al servidor.\nVerifique los parámetros de red / WiFi del dispositivo.");
                    break;
                case GlobalConstants.SERVER_CONNECTION_FAILURE:
                    await MostrarMensajeError("No se puede contactar al servidor.\nVerifique su conexión a Internet y/o los parámetros de red - WiFi del dispositivo.");
                    break;
                case GlobalConstants.NO_INTERNET_DETECTED:
                    await MostrarMensajeError("No hay conexión a Internet.\nVerifique los parámetros de red - WiFi de su dispositivo.");
                    break;
                case GlobalConstants.EXCEPTION_AT_SERVER_SIDE:
                    await MostrarMensajeError("No se pudo leer la información.\nOcurrió un problema del lado del servidor.");
                    break;
                case GlobalConstants.INVALID_ENCRYPTED_VALUE:
                    await MostrarMensajeError("No se pudo leer la información.\nLos valores de seguridad no corresponden.");
                    break;
                case GlobalConstants.INVALID_TABLE_VALUE:
                    await MostrarMensajeError("No se pudo leer la información.\nLos valores de seguridad no corresponden.");
                    break;
                case GlobalConstants.DEVICE_IS_NO_LONGER_AUTHORIZED:
                    await MostrarMensajeError("Este dispositivo ya no está autorizado.\nFavor de contactar a su administrador");
                    await ClearUsernameCredentials();
                    await Shell.Current.GoToAsync("//Accesos");
                    break;
                case GlobalConstants.CANNOT_ENCRYPT_VAL_VALUE:
                    await MostrarMensajeError("No se pudo leer la información.\nLos valores de seguridad no corresponden.");
                    break;
                case GlobalConstants.OK:
                case GlobalConstants.NO_DATA_FOUND:

                    break;
                default:
                    await MostrarMensajeError("No se pudo leer la información.\nOcurrió un problema del lado del servidor.");
                    break;
            }
            return finalRes;
        }
        /// <summary>
        /// Deletes the temporary guard photo after a successful registration.
        /// </summary>
        public void EraseFiles()
        {
            EraseFile("FOTOGUARDIA.jpg");
        }

        /// <summary>
        /// Deletes the file only if it exists. Any exception is swallowed, so callers cannot tell
        /// whether the delete happened.
        /// </summary>
        void EraseFile(string nombreFoto)
        {
            try
            {
                string targetFile = Path.Combine(FileSystem.AppDataDirectory, nombreFoto);


                FileInfo fileInfo = new FileInfo(targetFile);

                if (fileInfo.Exists)
                {
                    File.Delete(targetFile);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Copies the file's underlying stream into memory and returns the bytes. It returns null
        /// when the file does not exist or when any exception occurs while reading.
        /// </summary>
        byte[] LoadImageFile(string nombreFoto)
        {
            byte[] resData = null;
            try
            {
                string targetFile = Path.Combine(FileSystem.AppDataDirectory, nombreFoto);

                FileInfo fileInfo = new FileInfo(targetFile);

                if (fileInfo.Exists)
                {
                    using (StreamReader sr = new StreamReader(targetFile))
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            sr.BaseStream.CopyTo(ms);

                            resData = ms.ToArray();
                        }
                    }
                }
            }
            catch (Exception)
            {
                resData = null;

            }
            return resData;
        }
        /// <summary>
        /// Sends every error through MostrarMensaje, so all messages share one display path.
        /// </summary>
        async Task MostrarMensajeError(string mensaje)
        {
            await MostrarMensaje(mensaje);
        }

        /// <summary>
        /// Converts the container to the response shape, adds the table name from "fenvimextabla"
        /// when that key exists, and calls the registration service. It returns the raw result code
        /// for the caller to check.
        /// </summary>
        async Task<int> RegistrarDatos(GuardiasContainer guardia)
        {
            var guardiaData = guardia.ToGuardiaContainerResp();

            var propiedades = Application.Current.Properties;
            if (propiedades != null)
            {
                if (propiedades.ContainsKey("fenvimextabla"))
                {
                    guardiaData.Tabla = (string)propiedades["fenvimextabla"];
                }
            }

            var finalRes = await ExecuteFunction(businessLogic.RegistrarGuardia, guardiaData);

            // Any non-OK result re-enables the form before the message is shown.
            if (finalRes.Res != GlobalConstants.OK)
            {
                IsBusy = false;
            }
            switch (finalRes.Res)
            {
                case GlobalConstants.SERVER_CONNECTION_TIMEOUT:
                    await MostrarMensajeError("No se puede contactar al servidor.\nVerifique los parámetros de red / WiFi del dispositivo.");
                    break;
                case GlobalConstants.SERVER_CONNECTION_FAILURE:
                    await MostrarMensajeError("No se puede contactar al servidor.\nVerifique su conexión a Internet y/o los parámetros de red - WiFi del dispositivo.");
                    break;
                case GlobalConstants.NO_INTERNET_DETECTED:
                    await MostrarMensajeError("No hay conexión a Internet.\nVerifique los parámetros de red - WiFi de su dispositivo.");
                    break;
                case GlobalConstants.INVALID_ENCRYPTED_VALUE:
                    await MostrarMensajeError("No se pudo grabar la información.\nLos valores de seguridad no corresponden.\nFavor de contactar a su administrador");
                    break;
                case GlobalConstants.INVALID_TABLE_VALUE:
                    await MostrarMensajeError("No se pudo grabar la información.\nLos valores de seguridad no corresponden.\nFavor de contactar a su administrador");
                    break;
                case GlobalConstants.EXCEPTION_AT_SERVER_SIDE:
                    await MostrarMensajeError("No se pudo grabar la información.\nOcurrió un problema del lado del servidor.\nFavor de contactar a su administrador");
                    break;
                case GlobalConstants.INVALID_INPUT_PARAMETER:
                    await MostrarMensajeError("Al menos uno de los valores provistos (Nombre,Apellidos, etc.) excede el tamaño permitido.\nFavor de abreviar y volver a intentar.");
                    break;
                case GlobalConstants.DEVICE_IS_NO_LONGER_AUTHORIZED:
                    await MostrarMensajeError("Este dispositivo no está autorizado para realizar cambios.\nFavor de contactar a su administrador");
                    await ClearUsernameCredentials();
                    await Shell.Current.GoToAsync("//Accesos");
                    break;
                case GlobalConstants.ERROR_CANT_SAVE_DATA:
                    await MostrarMensajeError("No se pudo grabar la información.\nOcurrió un problema del lado del servidor.\nFavor de contactar a su administrador");
                    break;
                case GlobalConstants.MAXIMUM_NUMBER_ACTIVE_RECORDS_REACHED:
                    // Records an analytics-style event before telling the user the limit stated in
                    // the message has been reached.
                    businessLogic.LogEvent("MaxActiveGuards_15");
                    await MostrarMensajeError("El número máximo de guardias a registrar es de 15.\nFavor de ir a la pantalla anterior para borrar al menos un registro existente para hacer espacio y volver a intentar.");
                    break;
                case GlobalConstants.CANNOT_ENCRYPT_VAL_VALUE:
                    await MostrarMensajeError("No se pudo grabar la información.\nLos valores de seguridad no corresponden.\nFavor de contactar a su administrador");
                    break;
                case GlobalConstants.OK:
                    break;
                default:
                    await MostrarMensajeError("No se pudo grabar la información.\nOcurrió un problema del lado del servidor.\nFavor de contactar a su administrador");
                    break;

            }
            return finalRes.Res;
        }
        #endregion Despacho
        /// <summary>
        /// Hides the keyboard and then raises CancelarProceso. The photo file and the field values
        /// are left as they are.
        /// </summary>
        void CancelarRegistro()
        {            
            new ForceKeyboardDismissalService().DismissKeyboard();

            CancelarProceso?.Invoke(this, null);
        }
    }
    #endregion ViewModel
}
