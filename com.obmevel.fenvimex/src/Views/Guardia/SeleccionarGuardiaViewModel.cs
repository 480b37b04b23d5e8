/*
 * Lists the guards registered for this device, lets the user mark one as active, and lets them add
 * or delete guards. The list is loaded from the server through businessLogic only when no guard is
 * active or a reload is forced. That result replaces the local database table, and the visible
 * list is always rebuilt from that table. The active guard's id is read from application
 * properties each time the list is built, and it decides each row's button text, colour and icon.
 * The IsBusy and activandoGuardia flags keep refresh, activation and deletion from running at the
 * same time. Errors reach the page through the MostrarMensaje and DisplayAlertMessage delegates,
 * which the page must assign.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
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
    /// <summary>
    /// View model for the guard selection screen. The active guard's id lives in
    /// Application.Current.Properties under "fenvimexguardiaactivo", and the device's guard list
    /// is cached in the local database.
    /// </summary>
    public class SeleccionarGuardiaViewModel : ItemViewModelParent
    {
        /// <summary>
        /// Each command field is created on first access by its matching property and then reused,
        /// so bindings always get the same instance.
        /// </summary>
        private ICommand refreshCommand;
        private ICommand itemAppearingCommand;
        private ICommand getPageDataCommand;
        private ICommand borrarGuardiaCommand;
        private ICommand activarGuardiaCommand;
        private ICommand agregarGuardiaCommand;

        /// <summary>
        /// The page must assign this before any error can occur: MostrarMensajeError calls Invoke
        /// on it directly, and a null delegate would throw NullReferenceException.
        /// </summary>
        public Func<string, Task> MostrarMensaje;

        /// <summary>
        /// Reentrancy flag for activation and deletion. It stays set through the post-action 500 ms
        /// delay, so taps made during that window are ignored.
        /// </summary>
        private bool activandoGuardia;
        private bool isBusy;
        private bool stkNoInternetVisible;
        private bool mostrarListaGuardias;

        /// <summary>
        /// Shared icon instances that LoadListaGuardias assigns to every row. The first is used for
        /// inactive rows and the second for the active row.
        /// </summary>
        private Xamarin.Forms.FontImageSource defaultActivarImgSrc;
        private Xamarin.Forms.FontImageSource defaultActivoImgSrc;

        /// <summary>
        /// Raised with ?.Invoke, so when nothing is subscribed the alert is dropped without an
        /// error.
        /// </summary>
        public EventHandler<string> DisplayAlertMessage;

        /// <summary>
        /// Starts as true, unlike the other visibility flags. The setter raises PropertyChanged
        /// only when the value actually changes.
        /// </summary>
        private bool stkInternetVisible = true;
        public bool StkInternetVisible
        {
            get { return stkInternetVisible; }
            set
            {
                if (stkInternetVisible != value)
                {
                    stkInternetVisible = value;
                    OnPropertyChanged(nameof(StkInternetVisible));
                }
            }
        }

        /// <summary>
        /// LoadListaGuardias replaces this whole collection through the setter instead of filling
        /// it. The setter always raises PropertyChanged, so the bound view switches to the new
        /// instance.
        /// </summary>
        ObservableCollection<GuardiasContainer> listaGuardias = new ObservableCollection<GuardiasContainer>();
        public ObservableCollection<GuardiasContainer> ListaGuardias
        {
            get { return listaGuardias; }
            set
            {
                listaGuardias = value;
                OnPropertyChanged("ListaGuardias");
            }
        }

        /// <summary>
        /// Builds the two icons once from application resources. The resource keys "FontColorAqua"
        /// and "LightThemeMainBarColor" must exist, or the indexer throws while the view model is
        /// being constructed.
        /// </summary>
        public SeleccionarGuardiaViewModel()
        {
            IsBusy = false;

            defaultActivarImgSrc = new FontImageSource()
            {
                Glyph = '\ue703'.ToString(),
                FontFamily = "Sync FontIcons.ttf#",
                Size = 15,
                Color = (Color)Application.Current.Resources["FontColorAqua"]
            };
            defaultActivoImgSrc = new FontImageSource()
            {
                Glyph = '\ue72e'.ToString(),
                FontFamily = "Sync FontIcons.ttf#",
                Size = 25,
                Color = (Color)Application.Current.Resources["LightThemeMainBarColor"]
            };
            activandoGuardia = false;
        }
        /// <summary>
        /// The page-data and pull-to-refresh commands share ExecuteRefreshList, so both go through
        /// the same IsBusy guard and do a non-forced load.
        /// </summary>
        public virtual ICommand GetPageDataCommand => getPageDataCommand ?? (getPageDataCommand = new Xamarin.Forms.Command(async () => await ExecuteRefreshList()));
        public ICommand RefreshCommand => refreshCommand ?? (refreshCommand = new Command(async () => await ExecuteRefreshList()));

        public ICommand ItemAppearingCommand => itemAppearingCommand ?? (itemAppearingCommand = new Xamarin.Forms.Command(async () => await OnItemAppearing()));
        public virtual ICommand AgregarGuardiaCommand => agregarGuardiaCommand ?? (agregarGuardiaCommand = new Xamarin.Forms.Command(async () => await AgregarGuardia()));
        /// <summary>
        /// The command parameter, typically bound per row, arrives as the guard id string for
        /// activation or deletion.
        /// </summary>
        public virtual ICommand ActivarGuardiaCommand => activarGuardiaCommand ?? (activarGuardiaCommand = new Xamarin.Forms.Command<string>(async (x) => await ActivarGuardia(x)));
        public virtual ICommand BorrarGuardiaCommand => borrarGuardiaCommand ?? (borrarGuardiaCommand = new Xamarin.Forms.Command<string>(async (x) => await BorrarGuardia(x)));
        /// <summary>
        /// Setting this to true is what blocks overlapping refreshes and deletions. The setter
        /// notifies only on an actual change.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    OnPropertyChanged(nameof(IsBusy));
                }
            }
        }

        public bool MostrarListaGuardias
        {
            get { return mostrarListaGuardias; }
            set
            {
                if (mostrarListaGuardias != value)
                {
                    mostrarListaGuardias = value;
                    OnPropertyChanged(nameof(MostrarListaGuardias));
                }
                return;
            }
        }

        public bool StkNoInternetVisible
        {
            get
            {
                return stkNoInternetVisible;
            }
            set
            {
                if (stkNoInternetVisible != value)
                {
                    stkNoInternetVisible = value;
                    OnPropertyChanged(nameof(StkNoInternetVisible));
                }
                return;
            }
        }

        #region Methods

        /// <summary>
        /// Reloads the list without forcing a server fetch, but only when the list is non-empty and
        /// its first item's NoAvisos is false. An empty or null list does nothing.
        /// </summary>
        public async Task OnItemAppearing()
        {
            if (listaGuardias != null && listaGuardias.Count > 0)
            {
                if (!listaGuardias.First().NoAvisos)
                {
                    await LoadListaGuardias(false, true);
                }
            }
        }
        /// <summary>
        /// The refresh and isItemRefresh flags do not change the flow below. Only forceLoad, or
        /// having no active guard, sends the load to the server. For example, once a guard with id
        /// "7" is active, every non-forced call rebuilds the list from the local table alone.
        /// </summary>
        private async Task LoadListaGuardias(bool refresh = false, bool isItemRefresh = false, bool forceLoad = false)
        {
            // The database instance is awaited because FenviMexDB.Instance is itself awaitable.
            var db = await FenviMexDB.Instance;
            List<GuardiaTableDB> listaTableDB = null;
            IDictionary<string, object> properties = Application.Current.Properties;
            string idGuardiaActivo = string.Empty;
            if (properties != null)
            {
                if (properties.ContainsKey("fenvimexguardiaactivo"))
                {
                    idGuardiaActivo = (string)properties["fenvimexguardiaactivo"];
                }
            }
            // With no active guard saved, every load goes to the server. This covers the first run
            // and the case where deletion has just cleared the active id.
            if (forceLoad || string.IsNullOrEmpty(idGuardiaActivo))
            {
                // CargarDatosGuardias has already shown any error message by the time this
                // returns. Here only the code is checked to decide what happens to the cache.
                var appRes = await CargarDatosGuardias();
                // When the server reports no data, the local table is emptied, so the rebuild
                // below shows an empty list. For any other error code the cache is left untouched
                // and the old rows are still shown.
                if (appRes.Res == (int)eGeneralCodes.DatoNoLocalizado)
                {
                    await db.BorrarTodosRegistrosGuardias();
                }
                else if ((appRes.Res == (int)eGeneralCodes.OK) && (appRes.InternalObject != null)
                    && (appRes.InternalObject.Count > 0))
                {
                    // The cache is replaced only when the server returns OK with at least one
                    // guard. A negative result from the clear skips re-saving the rows.
                    if (await db.BorrarTodosRegistrosGuardias() >= 0)
                    {
                        foreach (GuardiasContainer guardiaCont in appRes.InternalObject)
                        {
                            // The photo is stored as base64 text and decoded again when the list
                            // is rebuilt; a guard without one is stored without it.
                            GuardiaTableDB regDB = new GuardiaTableDB()
                            {
                                IDGuardia = guardiaCont.IdGuardia,
                                Nombre = guardiaCont.Nombre,
                                ApellidoPaterno = guardiaCont.ApellidoPaterno,
                                ApellidoMaterno = guardiaCont.ApellidoMaterno,
                                Corporacion = guardiaCont.Corporacion,
                                SmallProfilePicture64B = guardiaCont.MiniFotoGuardia == null ? null : Convert.ToBase64String(guardiaCont.MiniFotoGuardia)
                            };
                            await db.GuardadRegistroGuardia(regDB);
                        }
                    }
                }
            }

            // The list is always built from the local table, whatever the server returned. Server
            // data therefore appears only through the cache.
            listaTableDB = await db.ObtenerListaGuardias();
            if ((listaTableDB != null) && (listaTableDB.Count > 0))
            {
                // Row index ix drives alternating row styles: index 0 gets GridEvenRowColor, index
                // 1 gets GridOddRowColor, and so on.
                this.ListaGuardias = new ObservableCollection<GuardiasContainer>();
                int ix = 0;
                foreach (GuardiaTableDB regDB in listaTableDB)
                {
                    GuardiasContainer cont = new GuardiasContainer();
                    cont.IdGuardia = regDB.IDGuardia;
                    // An empty or missing stored photo gives a null MiniFotoGuardia instead of an
                    // empty array.
                    cont.MiniFotoGuardia = string.IsNullOrEmpty(regDB.SmallProfilePicture64B) ? null : Convert.FromBase64String(regDB.SmallProfilePicture64B);
                    // Null surname parts concatenate as empty strings, so a guard without
                    // ApellidoMaterno keeps a trailing space in the full name.
                    cont.NombreCompletoGuardia = regDB.Nombre + " " + regDB.ApellidoPaterno + " " + regDB.ApellidoMaterno;
                    // When no guard is active, every row gets the "Activar" button. Only the row
                    // whose id exactly matches the saved id shows "Activo".
                    if (string.IsNullOrEmpty(idGuardiaActivo) || (cont.IdGuardia != idGuardiaActivo))
                    {
                        cont.BotonColor = (Color)Application.Current.Resources["LightGray3"];
                        cont.BotonTexto = "Activar";
                        cont.BotonImageSource = defaultActivarImgSrc;
                    }
                    else
                    {
                        cont.BotonColor = (Color)Application.Current.Resources["LightThemeTextColor3"];
                        cont.BotonTexto = "Activo";
                        cont.BotonImageSource = defaultActivoImgSrc;
                    }
                    if (ix % 2 == 0)
                    {
                        cont.StyleRenglon = new Xamarin.Forms.Style(typeof(Xamarin.Forms.Grid))
                        {
                            BaseResourceKey = "GridEvenRowColor",
                        };
                    }
                    else
                    {
                        cont.StyleRenglon = new Xamarin.Forms.Style(typeof(Xamarin.Forms.Grid))
                        {
                            BaseResourceKey = "GridOddRowColor",
                        };
                    }
                    ix++;
                    this.ListaGuardias.Add(cont);
                }
                this.MostrarListaGuardias = true;
            }
            else
            {
                // With an empty or missing table, the current collection is cleared in place
                // rather than replaced, and the list is hidden.
                if (this.ListaGuardias != null)
                {
                    this.ListaGuardias.Clear();
                }
                this.MostrarListaGuardias = false;
            }
        }
        /// <summary>
        /// The force argument is not passed on: LoadListaGuardias is always called with its
        /// defaults. A call made while IsBusy is true returns at once, and finally clears IsBusy
        /// even if the load throws.
        /// </summary>
        private async Task ExecuteRefreshList(bool force = false)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                await this.LoadListaGuardias();
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Navigates to the "AgregarGuardia" route unless the list already holds 15 or more guards.
        /// For example, with 14 rows navigation goes ahead, and with 15 the alert is raised
        /// instead.
        /// </summary>
        private async Task AgregarGuardia()
        {
            if ((ListaGuardias == null) || (ListaGuardias.Count < 1))
            {
                await Shell.Current.GoToAsync($"AgregarGuardia");
            }
            else
            {
                if (ListaGuardias.Count >= 15)
                {
                    DisplayAlertMessage?.Invoke(this, $"El número máximo de guardias a registrar es de 15.\nFavor de borrar al menos un registro existente para hacer espacio y volver a intentar.");
                }
                else
                {
                    await Shell.Current.GoToAsync($"AgregarGuardia");
                }
            }
        }
        /// <summary>
        /// Does nothing while another activation or deletion is running, or when the tapped guard
        /// is already the active one.
        /// </summary>
        private async Task ActivarGuardia(string idGuardia)
        {
            if (!activandoGuardia)
            {
                string idGuardiaActivo = string.Empty;
                IDictionary<string, object> properties = Application.Current.Properties;
                if (properties != null)
                {
                    if (properties.ContainsKey("fenvimexguardiaactivo"))
                    {
                        idGuardiaActivo = (string)properties["fenvimexguardiaactivo"];
                    }
                    // Saving the new id before reloading matters: LoadListaGuardias reads the id
                    // from properties to decide which row shows "Activo". Because an id is now
                    // set, that reload uses the cache and does not call the server.
                    if (string.IsNullOrEmpty(idGuardiaActivo) || (idGuardia != idGuardiaActivo))
                    {
                        try
                        {
                            activandoGuardia = true;
                            properties["fenvimexguardiaactivo"] = idGuardia;
                            await Xamarin.Forms.Application.Current.SavePropertiesAsync();
                            await this.LoadListaGuardias();
                            // Keeps activandoGuardia set for an extra half second after the list
                            // refreshes, so repeated taps in that time are ignored.
                            await Task.Delay(500);
                        }
                        finally
                        {
                            activandoGuardia = false;
                        }
                    }
                }
                else
                {
                    // Reached only when Application.Current.Properties is null. In that case
                    // nothing is saved.
                    DisplayAlertMessage?.Invoke(this, $"No se puede activar al guardia seleccionado.\nFavor de intentarlo nuevamente.");
                }
            }
        }
        /// <summary>
        /// Requires both IsBusy and activandoGuardia to be clear, and sets both for its whole run.
        /// The finally block releases both on every path, including exceptions.
        /// </summary>
        private async Task BorrarGuardia(string idGuardia)
        {
            if ((!IsBusy) && (!activandoGuardia))
            {
                try
                {
                    IsBusy = true;
                    activandoGuardia = true;
                    string idGuardiaActivo = string.Empty;
                    IDictionary<string, object> properties = Application.Current.Properties;
                    if (properties != null)
                    {
                        if (properties.ContainsKey("fenvimexguardiaactivo"))
                        {
                            idGuardiaActivo = (string)properties["fenvimexguardiaactivo"];
                        }
                    }
                    var db = await FenviMexDB.Instance;
                    List<GuardiaTableDB> listaGuardiasLocales = await db.ObtenerListaGuardias();
                    // Refuses to delete the active guard while other local guards exist. For
                    // example, with active id "7" and three local rows, deleting "7" is refused.
                    // With "7" as the only row, it is deleted and the active id is then cleared.
                    if (!string.IsNullOrEmpty(idGuardiaActivo) && (idGuardiaActivo.CompareTo(idGuardia) == 0)
                        && (listaGuardiasLocales != null) && (listaGuardiasLocales.Count > 1))
                    {
                        // IsBusy is cleared before the message is awaited so busy indicators stop
                        // while the message is shown. The finally block clears it again.
                        IsBusy = false;
                        await MostrarMensajeError($"No puede borrar un guardia activo.\nPrimero active otro guardia y luego borre este registro.");
                    }
                    else
                    {
                        // The server deletion comes first. The local row is touched only when the
                        // returned code is 0, and on any other code BorrarDatosGuardia has already
                        // shown the message.
                        var borradoRes = await BorrarDatosGuardia(idGuardia);
                        if (borradoRes == 0)
                        {
                            int reg = await db.BorrarRegistroGuardia(idGuardia);
                            // If the local delete did not affect exactly one row, the cache is
                            // rebuilt from the server. Otherwise the cached list is simply
                            // redrawn.
                            if (reg != 1)
                            {
                                await this.LoadListaGuardias(forceLoad: true);
                            }
                            else
                            {
                                await this.LoadListaGuardias();
                            }
                            await Task.Delay(500);
                            // The active id is cleared only after the reload. The reload above
                            // therefore still sees the old id and stays on the cache, while the
                            // next load finds no id and fetches from the server.
                            if (idGuardia == idGuardiaActivo)
                            {
                                properties["fenvimexguardiaactivo"] = null;
                                await Xamarin.Forms.Application.Current.SavePropertiesAsync();
                            }
                        }
                    }
                }
                finally
                {
                    IsBusy = false;
                    activandoGuardia = false;
                }
            }
        }
        /// <summary>
        /// Reads the table from "fenvimextabla", or uses an empty string if it is absent. It
        /// shows a message for every code except OK and DatoNoLocalizado, and returns the result
        /// unchanged so the caller decides what to do with the cache.
        /// </summary>
        private async Task<GeneralResult<List<GuardiasContainer>>> CargarDatosGuardias()
        {
            string tabla = string.Empty;
            IDictionary<string, object> properties = Xamarin.Forms.Application.Current.Properties;
            if (properties != null)
            {
                if (properties.ContainsKey("fenvimextabla"))
                {
                    tabla = (string)properties["fenvimextabla"];
                }
            }
            // The table name is passed to businessLogic as read, and can be the empty string when
            // the property is missing.
            GeneralResult<List<GuardiasContainer>> finalRes = await ExecuteFunction<List<GuardiasContainer>, string>(businessLogic.CargarDatosGuardias, tabla);
            #region Check general response for basic errors
            switch (finalRes.Res)
            {
                case (int)eGeneralCodes.DatoNoLocalizado:
                case (int)eGeneralCodes.OK:
                    {
                        break;
                    }
                case (int)eGeneralCodes.CanNotReadData:
                    {
                        await MostrarMensajeError($"No se pudo leer la información.\nOcurrió un problema del lado del servidor.");
                        break;
                    }
                case (int)eGeneralCodes.NoServerConnection:
                    {
                        await MostrarMensajeError($"No se puede contactar al servidor.\nVerifique los parámetros de red / WiFi del dispositivo.");
                        break;
                    }
                case (int)eGeneralCodes.TimedOutError:
                    {
                        await MostrarMensajeError($"No se puede contactar al servidor.\nVerifique su conexión a Internet y/o los parámetros de red - WiFi del dispositivo.");
                        break;
                    }
                case (int)eGeneralCodes.NotNetworkData:
                    {
                        await MostrarMensajeError($"No hay conexión a Internet.\nVerifique los parámetros de red - WiFi de su dispositivo.");
                        break;
                    }
                case (int)eGeneralCodes.BadDeviceSignature:
                case (int)eGeneralCodes.BadTokenSignature:
                case (int)eGeneralCodes.BadDataSignature:
                    {
                        await MostrarMensajeError($"No se pudo leer la información.\nLos valores de seguridad no corresponden.");
                        break;
                    }
                // After the message, the stored credentials are cleared and Shell navigates to the
                // absolute "//Accesos" route. The result is still returned to LoadListaGuardias,
                // which then rebuilds from the cache.
                case (int)eGeneralCodes.UsuarioNoVigente:
                    {
                        await MostrarMensajeError($"Este dispositivo ya no está autorizado.\nFavor de contactar a su administrador");
                        await ClearUsernameCredentials();
                        await Shell.Current.GoToAsync($"//Accesos");
                        break;
                    }
                default:
                    {
                        await MostrarMensajeError($"No se pudo leer la información.\nOcurrió un problema del lado del servidor.");
                        break;
                    }
            }
            #endregion
            return finalRes;
        }
        /// <summary>
        /// Awaits the page-supplied delegate, so the caller continues only after the page's message
        /// task completes.
        /// </summary>
        private async Task MostrarMensajeError(string mensaje)
        {
            await MostrarMensaje.Invoke(mensaje);
        }
        /// <summary>
        /// Reads the table name the same way CargarDatosGuardias does, asks businessLogic to delete
        /// the guard on the server, shows a message for any non-OK code, and returns the raw result
        /// code to BorrarGuardia.
        /// </summary>
        private async Task<int> BorrarDatosGuardia(string IdGuardia)
        {
            string tabla = string.Empty;
            IDictionary<string, object> properties = Xamarin.Forms.Application.Current.Properties;
            if (properties != null)
            {
                if (properties.ContainsKey("fenvimextabla"))
                {
                    tabla = (string)properties["fenvimextabla"];
                }
            }
            GeneralResult<string> finalRes = await ExecuteFunction<string, string, string>(businessLogic.BorrarGuardia, IdGuardia, tabla);
            #region Check general response for basic errors
            // Any failure clears IsBusy before a message is shown. BorrarGuardia's finally block
            // still resets it afterwards.
            if (finalRes.Res != (int)eGeneralCodes.OK)
            {
                IsBusy = false;
            }
            switch (finalRes.Res)
            {
                case (int)eGeneralCodes.NoServerConnection:
                    {
                        await MostrarMensajeError($"No se puede contactar al servidor.\nVerifique los parámetros de red / WiFi del dispositivo.");
                        break;
                    }
                case (int)eGeneralCodes.TimedOutError:
                    {
                        await MostrarMensajeError($"No se puede contactar al servidor.\nVerifique su conexión a Internet y/o los parámetros de red - WiFi del dispositivo.");
                        break;
                    }
                case (int)eGeneralCodes.NotNetworkData:
                    {
                        await MostrarMensajeError($"No hay conexión a Internet.\nVerifique los parámetros de red - WiFi de su dispositivo.");
                        break;
                    }
                case (int)eGeneralCodes.BadDeviceSignature:
                case (int)eGeneralCodes.BadTokenSignature:
                    {
                        await MostrarMensajeError($"No se pudo borrar la información.\nLos valores de seguridad no corresponden.");
                        break;
                    }
                case (int)eGeneralCodes.CanNotReadData:
                    {
                        await MostrarMensajeError($"No se pudo borrar la información.\nOcurrió un problema del lado del servidor.");
                        break;
                    }
                case (int)eGeneralCodes.UsuarioNoVigente:
                    {
                        await MostrarMensajeError($"Este dispositivo ya no está autorizado.\nFavor de contactar a su administrador");
                        await ClearUsernameCredentials();
                        await Shell.Current.GoToAsync($"//Accesos");
                        break;
                    }
                case (int)eGeneralCodes.DatoNoValido:
                    {
                        await MostrarMensajeError($"No se pudo borrar la información.");
                        break;
                    }
                case (int)eGeneralCodes.BadDataSignature:
                    {
                        await MostrarMensajeError($"No se pudo borrar la información.\nLos valores de seguridad no corresponden.");
                        break;
                    }
                // OK has no case of its own and falls through to this default. The check below
                // keeps success silent while still reporting any unlisted failure code.
                default:
                    {
                        if (finalRes.Res != (int)eGeneralCodes.OK)
                        {
                            await MostrarMensajeError($"No se pudo borrar la información.\nOcurrió un problema del lado del servidor.");
                        }
                        break;
                    }
            }
            #endregion
            // The code is returned unchanged. BorrarGuardia continues with the local delete only
            // when it is 0.
            return finalRes.Res;
        }
        #endregion
    }
}
