/*
 * Backs a guard-access screen that shows the active guard's photo, full name and a button caption,
 * and sends the user to scanning or guard-selection routes through Shell navigation.
 * ExecuteRefresh, bound through GetPageDataCommand, reads the active-guard id from
 * Application.Current.Properties. When no id is stored, it downloads the guard list through
 * CargarDatosGuardias, rewrites the local guard table and makes the first guard with a non-empty
 * id active. It then looks that id up in the local database to set ImgSrc, NombreGuardia and
 * EstadoGuardia. The entry and exit commands read the same property and only navigate once it
 * holds a value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using com.obmevel.fenvimex.Common;
using com.obmevel.fenvimex.Containers;
using com.obmevel.fenvimex.Containers.DB;
using com.obmevel.fenvimex.DB;
using com.obmevel.fenvimex.Models;
using Xamarin.Forms;

namespace com.obmevel.fenvimex.Views.Guardia
{
    class AccessosViewModel : ItemViewModelParent
    {       
        private ImageSource imgSrc;
        private string nombreGuardia;
        private string estadoGuardia;
        /// <summary>
        /// Placeholder icon built once in the constructor and reused whenever no photo can be
        /// shown, so every reset assigns the same instance.
        /// </summary>
        private FontImageSource defaultFotoImgSrc = null;
        /// <summary>
        /// Awaited by MostrarMensajeError for each error code that CargarDatosGuardias turns into
        /// text; the view assigns it.
        /// </summary>
        public Func<string, Task> MostrarMensaje;
        /// <summary>
        /// Raised when entry or exit is requested without an active guard, or when the stored id
        /// has no local row; the ?.Invoke calls do nothing if no handler is attached.
        /// </summary>
        public EventHandler<string> DisplayAlertMessage;
        private ICommand registrarEntradaCommand;
        private ICommand registrarSalidaCommand;
        private ICommand cambiarGuardiaCommand;
        private ICommand getPageDataCommand;
        /// <summary>
        /// Starts in the same state as the "no active guard" branch of ExecuteRefresh: placeholder
        /// image, empty name and the "Activar guardia" caption.
        /// </summary>
        public AccessosViewModel()
        {
            defaultFotoImgSrc = new FontImageSource();
            defaultFotoImgSrc.Glyph = "\uE76D";
            defaultFotoImgSrc.FontFamily = "Sync FontIcons.ttf#";
            defaultFotoImgSrc.Size = 30;
            defaultFotoImgSrc.Color = Color.FloralWhite;

            ImgSrc = defaultFotoImgSrc;
            NombreGuardia = string.Empty;
            EstadoGuardia = "Activar guardia";
        }
        /// <summary>
        /// Each command is created on first read and cached in its field, so bindings always get
        /// the same instance; this one is virtual so a derived view model can supply its own
        /// refresh.
        /// </summary>
        public virtual ICommand GetPageDataCommand =>
          getPageDataCommand ?? (getPageDataCommand = new Command(async () => await ExecuteRefresh()));
        public ICommand CambiarGuardiaCommand =>
          cambiarGuardiaCommand ?? (cambiarGuardiaCommand = new Command(async () => await CambiarGuardia()));
        public ICommand RegistrarEntradaCommand =>
          registrarEntradaCommand ?? (registrarEntradaCommand = new Command(async () => await RegistrarEntrada()));
        public ICommand RegistrarSalidaCommand =>
          registrarSalidaCommand ?? (registrarSalidaCommand = new Command(async () => await RegistrarSalida()));
        /// <summary>
        /// Like the other two properties, the setter raises PropertyChanged only when the new value
        /// differs, so assigning the same placeholder instance again causes no notification.
        /// </summary>
        public ImageSource ImgSrc
        {
            get
            {
                return this.imgSrc;
            }

            set
            {
                if (imgSrc != value)
                {
                    this.imgSrc = value;
                    this.OnPropertyChanged("ImgSrc");
                }
            }         
        }
        public string EstadoGuardia
        {
            get
            {
                return this.estadoGuardia;
            }

            set
            {
                if (estadoGuardia != value)
                {
                    this.estadoGuardia = value;
                    this.OnPropertyChanged("EstadoGuardia");
                }
            }
        }
        public string NombreGuardia
        {
            get
            {
                return this.nombreGuardia;
            }

            set
            {
                if (nombreGuardia != value)
                {
                    this.nombreGuardia = value;
                    this.OnPropertyChanged("NombreGuardia");
                }
            }
        }
        /// <summary>
        /// Unlike entry and exit, this navigation needs no active guard, which is what lets the
        /// user pick one when none is set.
        /// </summary>
        private async Task CambiarGuardia()
        {
            await Shell.Current.GoToAsync("SeleccionarGuardia");            
        }
        /// <summary>
        /// Scanning an entry is only allowed once an active guard id is stored under
        /// "fenvimexguardiaactivo". A missing key and an empty value both raise the alert.
        /// </summary>
        private async Task RegistrarEntrada()
        {
            string guardiaActivo = string.Empty;
            var curProperties = Application.Current.Properties;
            if (curProperties != null)
            {
                if (curProperties.ContainsKey("fenvimexguardiaactivo"))
                {
                    guardiaActivo = (string)curProperties["fenvimexguardiaactivo"];
                }
            }

            if (string.IsNullOrEmpty(guardiaActivo))
            {
                DisplayAlertMessage?.Invoke(this, "Primero tiene que asignar un guardia en turno.");
            }
            else
            {
                await Shell.Current.GoToAsync("QREscanearEntrada");
            }
        }
        /// <summary>
        /// Same active-guard check as RegistrarEntrada; only the target route differs.
        /// </summary>
        private async Task RegistrarSalida()
        {
            string guardiaActivo = string.Empty;
            var curProperties = Application.Current.Properties;
            if (curProperties != null)
            {
                if (curProperties.ContainsKey("fenvimexguardiaactivo"))
                {
                    guardiaActivo = (string)curProperties["fenvimexguardiaactivo"];
                }
            }

            if (string.IsNullOrEmpty(guardiaActivo))
            {
                DisplayAlertMessage?.Invoke(this, "Primero tiene que asignar un guardia en turno.");
            }
            else
            {
                await Shell.Current.GoToAsync("QREscanearSalida");
            }            
        }
        /// <summary>
        /// Asks the business logic for the guard list of the table stored under "fenvimextabla".
        /// An empty string is sent if that key is missing. Each known error code becomes a user
        /// message, and the result is returned whatever its code.
        /// </summary>
        private async Task<GeneralResult<List<GuardiasContainer>>> CargarDatosGuardias()
        {
            // The table value stays empty when the property is missing, and it is still sent to
            // the business logic.
            string tabla = string.Empty;

            var curProperties = Application.Current.Properties;

            if (curProperties != null)
            {
                if (curProperties.ContainsKey("fenvimextabla"))
                {
                    tabla = (string)curProperties["fenvimextabla"];
                }

            }

            // ExecuteFunction is inherited; its GeneralResult carries the numeric code in Res and
            // the guard list in InternalObject.
            var finalRes = await ExecuteFunction(businessLogic.CargarDatosGuardias, tabla);

            switch (finalRes.Res)
            {
                // Several codes share a text; PARAMETROS_NO_CORRESPONDEN,
                // USER_PASSWORD_NO_COINCIDEN and USUARIO_INVALIDO all show the same "security
                // values" message.
                case (int)ErrorIDValues.FALLO_CONTACTAR_GUARDIA_RH:
                    {
                        await MostrarMensajeError("No se puede contactar al servidor.\nVerifique los parámetros de red / WiFi del dispositivo.");
                        break;
                    }
                case (int)ErrorIDValues.FALLO_CONTACTAR_SERVIDOR_RH:
                    {
                        await MostrarMensajeError("No se puede contactar al servidor.\nVerifique su conexión a Internet y/o los parámetros de red - WiFi del dispositivo.");
                        break;
                    }
                case (int)ErrorIDValues.NO_HAY_INTERNET:
                    {
                        await MostrarMensajeError("No hay conexión a Internet.\nVerifique los parámetros de red - WiFi de su dispositivo.");
                        break;
                    }
                case (int)ErrorIDValues.ERROR_SERVIDOR_RH:
                    {
                        await MostrarMensajeError("No se pudo leer la información.\nOcurrió un problema del lado del servidor.");
                        break;
                    }
                case (int)ErrorIDValues.PARAMETROS_NO_CORRESPONDEN:
                    {
                        await MostrarMensajeError("No se pudo leer la información.\nLos valores de seguridad no corresponden.");
                        break;
                    }
                case (int)ErrorIDValues.USER_PASSWORD_NO_COINCIDEN:
                    {
                        await MostrarMensajeError("No se pudo leer la información.\nLos valores de seguridad no corresponden.");
                        break;
                    }
                // This is the only case that does more than show a message: after the user has
                // been told, it clears the stored credentials and jumps to the absolute
                // registration route.
                case (int)ErrorIDValues.CREDENCIALES_INVALIDAS:
                    {
                        await MostrarMensajeError("Este dispositivo ya no está autorizado.\nFavor de contactar a su administrador");
                        await ClearUsernameCredentials();
                        await Shell.Current.GoToAsync("//Auxiliar/registrationpage");
                        break;
                    }
                case (int)ErrorIDValues.USUARIO_INVALIDO:
                    {
                        await MostrarMensajeError("No se pudo leer la información.\nLos valores de seguridad no corresponden.");
                        break;
                    }
                // Cancellation is treated like success, so no message is shown and the caller
                // decides from Res what to do.
                case (int)ErrorIDValues.OPERACION_CANCELADA:
                case (int)ErrorIDValues.SIN_ERRORES:
                    {                       
                        break;
                    }
                // Any code not listed gets the generic server-side message.
                default:
                    {
                        await MostrarMensajeError("No se pudo leer la información.\nOcurrió un problema del lado del servidor.");
                        break;
                    }
            }

            // The result is returned even after an error, so callers must check Res before using
            // InternalObject.
            return finalRes;
        }
        private async Task MostrarMensajeError(string mensaje)
        {
            await MostrarMensaje(mensaje);
        }
        /// <summary>
        /// Download, then local lookup: the network is only contacted when no active guard is
        /// stored, and a stored id goes straight to the local database.
        /// </summary>
        async Task ExecuteRefresh()
        {
            byte[] imagenMini = null;

            string guardiaActivo = string.Empty;

            IDictionary<string, object> properties = Application.Current.Properties;
            if (properties != null)
            {
                if (properties.ContainsKey("fenvimexguardiaactivo"))
                {
                    guardiaActivo = (string)properties["fenvimexguardiaactivo"];
                }
            }
            FenviMexDB pdb;
            if (string.IsNullOrEmpty(guardiaActivo))
            {
                var res = await CargarDatosGuardias();

                // On any error code the local table is left untouched and guardiaActivo stays
                // empty, so the method ends in the placeholder branch below.
                if (res.Res == (int)ErrorIDValues.SIN_ERRORES)
                {
                    // A null or empty list also leaves the existing local rows in place instead of
                    // wiping them.
                    if (res.InternalObject != null && res.InternalObject.Count > 0)
                    {
                        pdb = await FenviMexDB.Instance;
                        // All stored guards are deleted before re-inserting, so the local table
                        // holds exactly the downloaded list.
                        await pdb.BorrarTodosRegistrosGuardias();

                        foreach (var guardia in res.InternalObject)
                        {                                    
                            // The photo bytes are kept as Base64 text, or null when the guard has
                            // no photo; ExecuteRefresh decodes them again below.
                            var dbGuardia = new GuardiaTableDB()
                            {
                                IDGuardia = guardia.IdGuardia,
                                Nombre = guardia.Nombre,
                                ApellidoPaterno = guardia.ApellidoPaterno,
                                ApellidoMaterno = guardia.ApellidoMaterno,
                                Corporacion = guardia.Corporacion,
                                SmallProfilePicture64B = guardia.MiniFotoGuardia == null ? null : Convert.ToBase64String(guardia.MiniFotoGuardia)
                            };

                            await pdb.GuardadRegistroGuardia(dbGuardia);

                            // por default seleccionamos el primer guardia
                            // que se encuentre en la tabla
                            if (!string.IsNullOrEmpty(guardia.IdGuardia))
                            {
                                // Only the first guard with a non-empty id becomes active; later
                                // guards are saved but not selected. For ids "", "7", "9" the
                                // active guard is "7".
                                if (string.IsNullOrEmpty(guardiaActivo))
                                {
                                    guardiaActivo = guardia.IdGuardia;
                                    if (properties != null)
                                    {
                                        // Writing the property is what lets RegistrarEntrada and
                                        // RegistrarSalida navigate afterwards; without a
                                        // Properties dictionary the guard is used for this refresh
                                        // only.
                                        properties["fenvimexguardiaactivo"] = guardiaActivo;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // checamos si ya se guardo el guardia activo
            // en caso afirmativo hacemos la consulta
            // de la informacion
            if (!string.IsNullOrEmpty(guardiaActivo))
            {
                // Runs both for an id that was already stored and for one just chosen from the
                // download.
                pdb = await FenviMexDB.Instance;
                var guardiaDB = await pdb.ObtenerGuardia(guardiaActivo);
                if (guardiaDB != null)
                {
                    StringBuilder nombreCompleto = new StringBuilder();

                    if (!string.IsNullOrEmpty(guardiaDB.SmallProfilePicture64B))
                    {
                        // The array is decoded once, and the stream factory opens a new
                        // MemoryStream over it on each call, so the image can be loaded more than
                        // once.
                        imagenMini = Convert.FromBase64String(guardiaDB.SmallProfilePicture64B);
                        ImgSrc = ImageSource.FromStream(() => { return new MemoryStream(imagenMini); });
                    }
                    else
                    {
                        ImgSrc = defaultFotoImgSrc;
                    }
                    if (!string.IsNullOrEmpty(guardiaDB.Nombre))
                    {
                        // A name part is skipped when its upper-case form contains "N/D" anywhere,
                        // not only when it equals it. Nombre "Ana", ApellidoPaterno "n/d",
                        // ApellidoMaterno "Ruiz" gives "Ana Ruiz ".
                        if (!guardiaDB.Nombre.ToUpper().Contains("N/D"))
                        {
                            nombreCompleto.Append(guardiaDB.Nombre);
                            nombreCompleto.Append(" ");
                        }
                    }
                    if (!string.IsNullOrEmpty(guardiaDB.ApellidoPaterno))
                    {
                        if (!guardiaDB.ApellidoPaterno.ToUpper().Contains("N/D"))
                        {
                            nombreCompleto.Append(guardiaDB.ApellidoPaterno);
                            nombreCompleto.Append(" ");
                        }
                    }
                    if (!string.IsNullOrEmpty(guardiaDB.ApellidoMaterno))
                    {
                        if (!guardiaDB.ApellidoMaterno.ToUpper().Contains("N/D"))
                        {
                            nombreCompleto.Append(guardiaDB.ApellidoMaterno);
                            nombreCompleto.Append(" ");
                        }
                    }

                    // TrimEnd drops the trailing space added after the last part, so the example
                    // becomes "Ana Ruiz". If every part is empty or skipped, the name is "".
                    NombreGuardia = nombreCompleto.ToString().TrimEnd();
                }
                else
                {
                    // If the stored id has no local row, the alert is shown and the screen goes back
                    // to the placeholder and an empty name.
                    NombreGuardia = "";
                    ImgSrc = defaultFotoImgSrc;
                    DisplayAlertMessage?.Invoke(this, "No se pudo obtener la información del guardia activo.\nFavor de intentar activarlo nuevamente.");
                }

                // The button text depends on whether the active guard was found, not on whether
                // a photo was decoded. An active guard without a photo shows "Cambiar guardia".
                if (guardiaDB == null)
                {
                    EstadoGuardia = "Activar guardia";
                }
                else
                {
                    EstadoGuardia = "Cambiar guardia";
                }
            }
            else
            {
                // Reached when no id is stored and the download gave no usable guard, so the
                // screen shows the initial state again.
                NombreGuardia = "";
                ImgSrc = defaultFotoImgSrc;

                EstadoGuardia = "Activar guardia";
            }
        }
    }
}
