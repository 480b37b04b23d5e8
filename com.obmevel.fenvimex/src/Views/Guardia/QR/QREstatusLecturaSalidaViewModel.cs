/*
 * Drives the screen that checks a scanned exit QR code. A token key arrives through Shell query
 * attributes and is exchanged for an encrypted QR value held in the shared DicInformacionQR
 * dictionary. GetPageDataCommand then sends that value to businessLogic.GetQrInfo. The result code
 * picks one of three states, each routed through CambiarVisibilidadFrames so only one shows at a
 * time: a red no-data frame, a red no-connection frame, or a green valid-QR animation. On the
 * green path the result is written back into the same dictionary under its QR key, and
 * MostrarPaginaDatosAdicionales is raised with that key so the next page can look it up.
 */
using com.obmevel.fenvimex.Models;
using com.obmevel.SharedElementsNetCore.Containers;
using System;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using com.obmevel.SharedElementsNetCore.Global;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    internal class QREstatusLecturaSalidaViewModel : ItemViewModelParent, IQueryAttributable
    {
        //#region - Instancias -
        public Image imgFraccSeleccionado { get; set; }

        bool isBusy;
        bool qrValidoAnimVisible;

        /// <summary>
        /// This is the value passed to GetQrInfo when ApplyQueryAttributes finds no stored value.
        /// LoadTokenValue replaces it only with a non-empty string.
        /// </summary>
        string tokenValue = "QREstatusLecturaSalida";

        /// <summary>
        /// Holds the last result object from GetQrInfo, or null when the call returned none.
        /// ExecuteRefresh hands it to MostrarEstatusVerde.
        /// </summary>
        ResultadoInfoCodigoQR infoQR;

        bool stkNoInternetVisible;

        bool mostrarBotones;

        bool isVisibleFrameDetalles;
        bool isVisibleFrameNoHayDetalles;
        bool isVisibleFrameRojoDetalles;

        string qrAccessStatusValue;
        string categoriaQR;
        string tituloEstadoNoHayDatos;
        string estadoNoHayDatos;
        string estadoRojoDatos;
        string valorDetalleQR;
        string nombreCasa;

        Style styleCirculoTipoVisitante;

        Color colorOpcionCancelar;

        TextAlignment messageRojoAlignment;

        /// <summary>
        /// Raised after a green result with the QR string, which is also the key the result was
        /// stored under in DicInformacionQR.
        /// </summary>
        public EventHandler<String> MostrarPaginaDatosAdicionales;
        /// <summary>
        /// Raised with a null argument when the green path gets a null result or one with an empty
        /// QR.
        /// </summary>
        public EventHandler NoQRCodeDetected;

        TextAlignment messageNoConnectionAlignment;
        //#endregion

        //#region - Propiedades -
        System.Windows.Input.ICommand permitirAccesoCommand;
        public System.Windows.Input.ICommand PermitirAccesoCommand
        {
            // The command is created on first read and cached, so bindings get the same instance.
            // Command does not await the async lambda, so IsBusy is what blocks a second tap.
            get { return permitirAccesoCommand ?? (permitirAccesoCommand = new Command(async () => await PermitirAcceso())); }
        }

        System.Windows.Input.ICommand getPageDataCommand;
        public virtual System.Windows.Input.ICommand GetPageDataCommand
        {
            // Uses the same lazy pattern. It is virtual, so a subclass can supply its own refresh
            // command.
            get { return getPageDataCommand ?? (getPageDataCommand = new Command(async () => await ExecuteRefresh())); }
        }

        public string NombreCasa
        {
            get { return nombreCasa; }
            set
            {
                if (nombreCasa == value)
                    return;

                nombreCasa = value;
                OnPropertyChanged(nameof(NombreCasa));
            }
        }

        public string CategoriaQR
        {
            get { return categoriaQR; }
            set
            {
                if (categoriaQR == value)
                    return;

                categoriaQR = value;
                OnPropertyChanged(nameof(CategoriaQR));
            }
        }

        public string ValorDetalleQR
        {
            get { return valorDetalleQR; }
            set
            {
                if (valorDetalleQR == value)
                    return;

                valorDetalleQR = value;
                OnPropertyChanged(nameof(ValorDetalleQR));
            }
        }

        /// <summary>
        /// Unlike NombreCasa and the other comparing setters, this setter and the other alignment,
        /// message, status and visibility setters raise PropertyChanged on every assignment, even
        /// when the value is unchanged.
        /// </summary>
        public TextAlignment MessageRojoAlignment
        {
            get { return messageRojoAlignment; }
            set
            {
                messageRojoAlignment = value;
                OnPropertyChanged(nameof(MessageRojoAlignment));
            }
        }
        public string EstadoRojoDatos
        {
            get { return estadoRojoDatos; }
            set
            {
                estadoRojoDatos = value;
                OnPropertyChanged(nameof(EstadoRojoDatos));
            }
        }

        public string QRAccessStatusValue
        {
            get { return qrAccessStatusValue; }
            set
            {
                qrAccessStatusValue = value;
                OnPropertyChanged(nameof(QRAccessStatusValue));
            }
        }

        public string TokenValue
        {
            get { return tokenValue; }
            set
            {
                tokenValue = value;
                OnPropertyChanged(nameof(TokenValue));
            }
        }

        public Style StyleCirculoTipoVisitante
        {
            get { return styleCirculoTipoVisitante; }
            set
            {
                if (styleCirculoTipoVisitante == value)
                    return;

                styleCirculoTipoVisitante = value;
                OnPropertyChanged(nameof(StyleCirculoTipoVisitante));
            }
        }

        public Color ColorOpcionCancelar
        {
            get { return colorOpcionCancelar; }
            set
            {
                if (colorOpcionCancelar == value)
                    return;

                colorOpcionCancelar = value;
                OnPropertyChanged(nameof(ColorOpcionCancelar));
            }
        }

        private async Task PermitirAcceso()
        {
            // Skips the whole call while another operation holds IsBusy, so repeated taps do not
            // queue up several navigations.
            if (!IsBusy)
            {
                try
                {
                    IsBusy = true;

                    // Waits 200 ms, with IsBusy already true, before navigating.
                    await Task.Delay(200);

                    // The finally block clears IsBusy even if GoToAsync throws.
                    await Shell.Current.GoToAsync("QRDatosSalidaManuales");
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        public string EstadoNoHayDatos
        {
            get { return estadoNoHayDatos; }
            set
            {
                estadoNoHayDatos = value;
                OnPropertyChanged(nameof(EstadoNoHayDatos));
            }
        }

        public string TituloEstadoNoHayDatos
        {
            get { return tituloEstadoNoHayDatos; }
            set
            {
                tituloEstadoNoHayDatos = value;
                OnPropertyChanged(nameof(TituloEstadoNoHayDatos));
            }
        }

        public bool QRValidoAnimVisible
        {
            get { return qrValidoAnimVisible; }
            set
            {
                if (qrValidoAnimVisible == value)
                    return;

                qrValidoAnimVisible = value;
                OnPropertyChanged(nameof(QRValidoAnimVisible));
            }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                if (isBusy == value)
                    return;

                isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        public bool StkNoInternetVisible
        {
            get { return stkNoInternetVisible; }
            set
            {
                stkNoInternetVisible = value;
                OnPropertyChanged(nameof(StkNoInternetVisible));
            }
        }

        public bool IsVisibleFrameDetalles
        {
            get { return isVisibleFrameDetalles; }
            set
            {
                isVisibleFrameDetalles = value;
                OnPropertyChanged(nameof(IsVisibleFrameDetalles));
            }
        }

        public bool IsVisibleFrameRojoDetalles
        {
            get { return isVisibleFrameRojoDetalles; }
            set
            {
                isVisibleFrameRojoDetalles = value;
                OnPropertyChanged(nameof(IsVisibleFrameRojoDetalles));
            }
        }

        public TextAlignment MessageNoConnectionAlignment
        {
            get { return messageNoConnectionAlignment; }
            set
            {
                messageNoConnectionAlignment = value;
                OnPropertyChanged(nameof(MessageNoConnectionAlignment));
            }
        }

        public bool IsVisibleFrameNoHayDetalles
        {
            get { return isVisibleFrameNoHayDetalles; }
            set
            {
                isVisibleFrameNoHayDetalles = value;
                OnPropertyChanged(nameof(IsVisibleFrameNoHayDetalles));
            }
        }
        //#endregion

        public bool MostrarBotones
        {
            get { return mostrarBotones; }
            set
            {
                mostrarBotones = value;
                OnPropertyChanged(nameof(MostrarBotones));
            }
        }
        /// <summary>
        /// Starts with every frame hidden and the cancel option in the main bar color, which is the
        /// same state CambiarVisibilidadFrames sets when buttons are hidden.
        /// </summary>
        public QREstatusLecturaSalidaViewModel()
        {
            QRValidoAnimVisible = false;

            infoQR = null;

            IsBusy = false;

            ColorOpcionCancelar = (Color)Application.Current.Resources["LightThemeMainBarColor"];

            ResetValues();
        }

        /// <summary>
        /// Hides all frames, the buttons and the no-connection stack, and sets the message back to
        /// centered. ExecuteRefresh calls it before each lookup so nothing from a previous run
        /// stays on screen.
        /// </summary>
        private void ResetValues()
        {
            QRValidoAnimVisible = false;
            StkNoInternetVisible = false;

            MostrarBotones = false;

            IsVisibleFrameDetalles = false;
            IsVisibleFrameNoHayDetalles = false;
            IsVisibleFrameRojoDetalles = false;

            MessageNoConnectionAlignment = TextAlignment.Center;
        }

        /// <summary>
        /// Shell calls this with the navigation query. The query must contain a token key, because
        /// the dictionary indexer throws when the key is absent.
        /// </summary>
        public void ApplyQueryAttributes(System.Collections.Generic.IDictionary<string, string> query)
        {
            string tokenVal = null;
            // Example: a query value of %7Babc%7D decodes to {abc}, and that string is the key
            // looked up in DicInformacionQR.
            string TokenGuid = System.Web.HttpUtility.UrlDecode(query["token"]);

            if (!string.IsNullOrEmpty(TokenGuid) && ItemViewModelParent.DicInformacionQR.ContainsKey(TokenGuid))
            {
                // The stored entry is cast to ResultadoInfoCodigoQR, so an object of another type
                // under this key would throw InvalidCastException. Only its QREnc value is kept.
                tokenVal = ((ResultadoInfoCodigoQR)ItemViewModelParent.DicInformacionQR[TokenGuid]).QREnc;

                if (!string.IsNullOrEmpty(tokenVal))
                {
                    LoadTokenValue(tokenVal);
                }

                // The entry is removed once read, even when QREnc was empty. A second call with
                // the same token then finds nothing, and TokenValue keeps its current value.
                ItemViewModelParent.DicInformacionQR.Remove(TokenGuid);
            }
        }

        private void LoadTokenValue(string tokenVal)
        {
            if (!string.IsNullOrEmpty(tokenVal))
            {
                TokenValue = tokenVal;
            }
        }

        /// <summary>
        /// Condominium properties load first. If InternalObject1 comes back null, the run stops
        /// with a red message before GetQrInfo is ever called; otherwise the result code decides
        /// what is shown.
        /// </summary>
        private async Task ExecuteRefresh()
        {
            try
            {
                if (!IsBusy)
                {
                    // Runs before IsBusy is set, so the screen is reset only when this call will
                    // actually proceed.
                    ResetValues();

                    IsBusy = true;

                    if ((await ObtenerPropiedadesCondominio()).InternalObject1 == null)
                    {
                        MostrarNoHayDetallesQR("QR sin validar", "No se puede cargar la lista de propiedades del fraccionamiento.", TextAlignment.Start);
                        return;
                    }

                    var result = await ExecuteFunction<ResultadoInfoCodigoQR, String>(businessLogic.GetQrInfo, TokenValue);

                    if (result.InternalObject != null && result.InternalObject != null)
                    {
                        infoQR = result.InternalObject;
                    }
                    else
                    {
                        infoQR = null;
                    }

                    // OK and QR_CODE_VIGENTE go straight to the green path. MostrarEstatusVerde
                    // clears IsBusy itself before its 700 ms wait.
                    if (result.Res == GlobalConstants.OK || result.Res == GlobalConstants.QR_CODE_VIGENTE)
                    {
                        await MostrarEstatusVerde(infoQR);
                    }
                    else
                    {
                        // Cleared before the switch so every red message appears with IsBusy
                        // already false. The finally block then finds nothing to undo.
                        IsBusy = false;

                        switch (result.Res)
                        {
                            case GlobalConstants.GENERAL_ERROR:
                                // Passing false hides the buttons here, unlike most red results,
                                // which use the default of true.
                                MostrarNoHayDetallesQR("QR sin validar", "No se pueden validar los permisos para consultar códigos QR.\nFavor de validarlo con el administrador del fraccionamiento.", TextAlignment.Start, false);
                                break;

                            case GlobalConstants.EXCEPTION_AT_SERVER_SIDE:
                                MostrarNoHayDetallesQR("QR sin validar", "Ocurrió un error al intentar obtener la información del código QR.", TextAlignment.Start);
                                break;

                            case GlobalConstants.DEVICE_DOESNOT_HAVE_ACCESS_TO_FRACC:
                                MostrarNoHayDetallesQR("QR inválido", "El código QR no corresponde a ningún fraccionamiento registrado en este dispositivo.", TextAlignment.Start);
                                break;

                            case GlobalConstants.QR_CODE_NOT_FOUND_FOR_THE_GIVEN_FRACC:
                                MostrarNoHayDetallesQR("QR erróneo", "El código QR no corresponde a este fraccionamiento.", TextAlignment.Start);
                                break;

                            // The multiple-match, undetermined, expired, deleted, inactive,
                            // out-of-hours and used codes all call MostrarEstatusVerde, as OK
                            // does. When infoQR is null, that method raises NoQRCodeDetected
                            // instead of showing green.
                            case GlobalConstants.QR_CODE_FOUND_MULTIPLE_TIMES:

                                await MostrarEstatusVerde(infoQR);
                                break;

                            case GlobalConstants.QR_CODE_UNDETERMINED_STATUS:
                                await MostrarEstatusVerde(infoQR);
                                break;

                            case GlobalConstants.NO_INTERNET_DETECTED:
                                // The three network failures use MostrarNoHayRed. It also shows
                                // the no-connection stack and hides the buttons.
                                MostrarNoHayRed("QR sin validar", "No hay conexión a Internet.\nVerifique los parámetros de red - WiFi de su dispositivo.", TextAlignment.Start);
                                break;

                            case GlobalConstants.SERVER_CONNECTION_FAILURE:
                                MostrarNoHayRed("QR sin validar", "No se puede contactar al servidor.\nVerifique su conexión a Internet y/o los parámetros de red - WiFi del dispositivo.", TextAlignment.Start);
                                break;

                            case GlobalConstants.SERVER_CONNECTION_TIMEOUT:
                                MostrarNoHayRed("QR sin validar", "No se puede contactar al servidor.\nVerifique los parámetros de red / WiFi del dispositivo.", TextAlignment.Start);
                                break;

                            case GlobalConstants.QR_CODE_VENCIDO:
                                await MostrarEstatusVerde(infoQR);
                                break;

                            case GlobalConstants.QR_CODE_BORRADO:
                                await MostrarEstatusVerde(infoQR);
                                break;

                            case GlobalConstants.QR_CODE_INACTIVO:
                                await MostrarEstatusVerde(infoQR);
                                break;

                            case GlobalConstants.QR_CODE_FUERA_HORARIO:
                                await MostrarEstatusVerde(infoQR);
                                break;

                            case GlobalConstants.QR_CODE_USADO:
                                await MostrarEstatusVerde(infoQR);
                                break;

                            case GlobalConstants.INVALID_ENCRYPTED_VALUE:
                                // This is the only red message shown centered; every other case
                                // passes Start.
                                MostrarNoHayDetallesQR("QR inexistente", "El código QR no es válido.", TextAlignment.Center);
                                break;

                            case GlobalConstants.SERVER_CANNOT_CALL_REST_FUNCTION:
                                MostrarNoHayDetallesQR("QR sin validar", "Ocurrió un error al intentar obtener la información del código QR.\nRegresar a la pantalla anterior y volver a intentar escanearlo.", TextAlignment.Start);
                                break;

                            case GlobalConstants.DEVICE_IS_NO_LONGER_AUTHORIZED:
                                MostrarNoHayDetallesQR("QR sin validar", "Este dispositivo no tiene permisos para consultar códigos QR.\nFavor de validarlo con el administrador del fraccionamiento.", TextAlignment.Start, false);
                                // Runs after the message is set, so the red frame is already
                                // showing while the credentials are cleared.
                                await ClearUsernameCredentials();
                                break;

                            // Any code not listed above ends here, with the buttons hidden.
                            default:
                                MostrarNoHayDetallesQR("QR sin validar", "No se pudieron validar los permisos para consultar códigos QR.\nFavor de validarlo con el administrador del fraccionamiento.", TextAlignment.Start, false);
                                break;
                        }
                    }
                }
            }
            finally
            {
                // Covers the early return after the properties check and any exception from the
                // awaited calls. Either way, IsBusy is false once this method exits.
                if (IsBusy)
                    IsBusy = false;
            }
        }

        private void MostrarNoHayRed(string estatus, string mensaje, TextAlignment txtAl)
        {
            // A new Style based on the FillElipseEstatusRed resource, so the indicator picks up
            // that resource's setters.
            StyleCirculoTipoVisitante = new Style(typeof(Grid))
            {
                BaseResourceKey = "FillElipseEstatusRed"
            };
            QRAccessStatusValue = "Sin conexión";

            TituloEstadoNoHayDatos = estatus;
            EstadoNoHayDatos = mensaje;

            CambiarVisibilidadFrames(() =>
            {
                IsVisibleFrameNoHayDetalles = true;
            }, false);

            // Set after CambiarVisibilidadFrames because that call clears StkNoInternetVisible;
            // setting it earlier would be undone.
            StkNoInternetVisible = true;

            // Also set after the frame switch, replacing the Center value that ResetValues left
            // there.
            MessageNoConnectionAlignment = txtAl;
        }

        /// <summary>
        /// Every state change passes through here. The frames, the no-connection stack and the
        /// animation are hidden first, then the buttons and cancel color are set, and only then
        /// does fu show the one element the caller wants. Because fu runs last, whatever it makes
        /// visible stays visible.
        /// </summary>
        private void CambiarVisibilidadFrames(Action fu, bool mostrarBtns)
        {
            // These checks avoid raising PropertyChanged for values that are already false, since
            // these setters notify without comparing.
            if (IsVisibleFrameDetalles)
            {
                IsVisibleFrameDetalles = false;
            }

            if (IsVisibleFrameNoHayDetalles)
            {
                IsVisibleFrameNoHayDetalles = false;
            }

            if (IsVisibleFrameRojoDetalles)
            {
                IsVisibleFrameRojoDetalles = false;
            }

            if (StkNoInternetVisible)
            {
                StkNoInternetVisible = false;
            }

            if (QRValidoAnimVisible)
            {
                QRValidoAnimVisible = false;
            }

            MostrarBotones = mostrarBtns;

            // Example: mostrarBtns true gives the cancel option CommonTextColor, while false gives
            // LightThemeMainBarColor, the same value the constructor sets.
            if (MostrarBotones)
            {
                ColorOpcionCancelar = (Color)Application.Current.Resources["CommonTextColor"];
            }
            else
            {
                ColorOpcionCancelar = (Color)Application.Current.Resources["LightThemeMainBarColor"];
            }

            fu();
        }

        /// <summary>
        /// Shows the red no-data state. mostrarBtns defaults to true, so a caller must pass false
        /// to hide the buttons.
        /// </summary>
        private void MostrarNoHayDetallesQR(string estatus, string mensaje, TextAlignment txtAl, bool mostrarBtns = true)
        {
            StyleCirculoTipoVisitante = new Style(typeof(Grid))
            {
                BaseResourceKey = "FillElipseEstatusRed"
            };
            QRAccessStatusValue = "Sin datos";

            TituloEstadoNoHayDatos = estatus;
            EstadoNoHayDatos = mensaje;
            // Set before the frame switch, which does not touch alignment, so this value holds.
            MessageNoConnectionAlignment = txtAl;

            CambiarVisibilidadFrames(() =>
            {
                IsVisibleFrameNoHayDetalles = true;
            }, mostrarBtns);
        }

        /// <summary>
        /// Green path shared by OK and many status codes. IsBusy is turned off first, so it is
        /// already false during the 700 ms pause.
        /// </summary>
        private async Task MostrarEstatusVerde(ResultadoInfoCodigoQR data)
        {
            if (IsBusy)
            {
                IsBusy = false;
            }

            // Needs both a result and a non-empty QR, because the QR string serves as the
            // dictionary key and as the event argument.
            if (data != null && !String.IsNullOrEmpty(data.QR))
            {
                StyleCirculoTipoVisitante = new Style(typeof(Grid))
                {
                    BaseResourceKey = "FillElipseEstatusGreen"
                };
                QRAccessStatusValue = "QR Válido";
                // Copies the visitor type text from the result for display.
                CategoriaQR = data.StrTipoVisitante;

                CambiarVisibilidadFrames(() =>
                {
                    QRValidoAnimVisible = true;
                }, false);

                // Pauses with the valid-QR animation visible before the result is stored and the
                // event is raised.
                await Task.Delay(700);

                // Inserts or overwrites, so a repeated scan of the same QR replaces the stored
                // result rather than adding a second entry.
                if (ItemViewModelParent.DicInformacionQR.ContainsKey(data.QR))
                {
                    ItemViewModelParent.DicInformacionQR[data.QR] = data;
                }
                else
                {
                    ItemViewModelParent.DicInformacionQR.Add(data.QR, data);
                }

                // Subscribers read the full result from DicInformacionQR with this key. The event
                // fires only if something has subscribed.
                MostrarPaginaDatosAdicionales?.Invoke(this, data.QR);
            }
            else
            {
                NoQRCodeDetected?.Invoke(this, null);
            }
        }
    }
}
