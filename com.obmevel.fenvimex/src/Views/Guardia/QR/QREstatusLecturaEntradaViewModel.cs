/*
 * Drives the guard's QR entry-status screen. Shell navigation passes a "token" key, and
 * ApplyQueryAttributes resolves it through DicInformacionQR into TokenValue. GetPageDataCommand
 * runs ExecuteRefresh, which loads the condominium properties, queries the QR information, checks
 * whether the visitor's property is in arrears, and maps the result code to a green, yellow, red,
 * no-data or no-network presentation. Each presentation method sets the status text, the circle
 * style and the follow-up code, then calls CambiarVisibilidadFrames, which hides every panel
 * before showing one. PermitirAccesoCommand then opens manual capture or hands the stored record
 * to the page through events. IsBusy keeps a refresh or navigation from starting while another is
 * running.
 */
using com.obmevel.fenvimex.Common;
using com.obmevel.fenvimex.Containers.DB;
using com.obmevel.fenvimex.Models;
using com.obmevel.SharedElementsNetCore.Containers;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Web;
using System.Windows.Input;
using Xamarin.Forms;
using System.Linq;
using System.Globalization;
using System.Text;
using com.obmevel.SharedElementsNetCore.Global;


namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    /// <summary>
    /// Implements IQueryAttributable so Shell delivers the navigation query, including the "token"
    /// entry, to ApplyQueryAttributes.
    /// </summary>
    class QREstatusLecturaEntradaViewModel : ItemViewModelParent, IQueryAttributable
    {
        /// <summary>
        /// Each status method replaces this with a new Grid style whose BaseResourceKey selects the
        /// red, yellow or green ellipse fill resource.
        /// </summary>
        private Style styleCirculoTipoVisitante;
        private string qrAccessStatusValue;
        private ImageSource logoFracc;

        /// <summary>
        /// MostrarLogoFraccionamiento fills this from the decoded logo before raising
        /// UpdatedFraccImage, so handlers of that event read the image from here.
        /// </summary>
        public Image imgFraccSeleccionado { get; set; }

        private ICommand getPageDataCommand;
        private ICommand permitirAccesoCommand;

        private bool isVisibleFrameDetalles;
        private bool isVisibleFrameNoHayDetalles;
        private bool isVisibleFrameAmarilloDetalles;
        private bool isVisibleFrameRojoDetalles;
        private bool qrValidoAnimVisible;
        private bool morosidad;

        private string estadoNoHayDatos;
        private string estadoRojoDatos;
        private string estadoAmarilloDatos;
        private string tituloEstadoNoHayDatos;
        /// <summary>
        /// Follow-up code exposed read-only through AccesoPermitido. ResetValues, the red path and
        /// the no-data path set -1, yellow and the arrears case of green set -2, and a valid green
        /// result sets 0. Writes go straight to the field, so no change notification is raised for
        /// AccesoPermitido.
        /// </summary>
        private short blAccessoPermitido;
        private bool mostrarBotones;
        private bool stkNoInternetVisible;
        private bool isBusy;
        private TextAlignment messageNoConnectionAlignment;
        private TextAlignment messageAmarilloAlignment;
        private TextAlignment messageRojoAlignment;
        private string categoriaQR;
        private string nombreCasa;
        private string valorDetalleQR;
        /// <summary>
        /// Last QR record returned by ExecuteRefresh, or null when the query returned no object.
        /// PermitirAcceso stores it under its QR key before raising MostrarPaginaDatosAdicionales.
        /// </summary>
        private ResultadoInfoCodigoQR infoQR;
        /// <summary>
        /// Row span for the arrears layout. It is 1 normally and 2 when Moroso is true, and it is
        /// reset to 1 at each refresh and whenever the arrears check throws.
        /// </summary>
        private int rowSpanMoroso;

        /// <summary>
        /// Raised with "yellow" or "red" to name which logo control should take
        /// imgFraccSeleccionado.
        /// </summary>
        public EventHandler<string> UpdatedFraccImage;
        /// <summary>
        /// Raised with the QR string after the record has been stored in DicInformacionQR under
        /// that string, so a handler can look it up by that key.
        /// </summary>
        public EventHandler<string> MostrarPaginaDatosAdicionales;
        /// <summary>
        /// Raised with null when there is no QR record or its QR string is empty.
        /// </summary>
        public EventHandler NoQRCodeDetected;

        /// <summary>
        /// Created once on first access and reused. The short command parameter is passed unchanged
        /// to PermitirAcceso.
        /// </summary>
        public ICommand PermitirAccesoCommand => permitirAccesoCommand ??=
           new Command<short>((x) => PermitirAcceso(x));

        /// <summary>
        /// Each execution runs ExecuteRefresh. A run that starts while IsBusy is true does nothing.
        /// </summary>
        public virtual ICommand GetPageDataCommand =>
            getPageDataCommand ??= new Command(async () => await ExecuteRefresh());

        public Style StyleCirculoTipoVisitante
        {
            get => styleCirculoTipoVisitante; set
            {
                styleCirculoTipoVisitante = value;
                OnPropertyChanged(nameof(StyleCirculoTipoVisitante));
            }
        }

        /// <summary>
        /// Default value used until navigation supplies a token through LoadTokenValue.
        /// </summary>
        string tokenValue = "QREstatusLecturaEntrada";

        /// <summary>
        /// ResetValues runs last, so every panel starts hidden and the follow-up code starts at -1.
        /// </summary>
        public QREstatusLecturaEntradaViewModel()
        {
            QRValidoAnimVisible = false;
            infoQR = null;
            IsBusy = false;
            RowSpanMoroso = 1;
            Moroso = false;
            ResetValues();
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

        public TextAlignment MessageAmarilloAlignment
        {
            get { return messageAmarilloAlignment; }
            set
            {
                messageAmarilloAlignment = value;
                OnPropertyChanged(nameof(MessageAmarilloAlignment));
            }
        }

        public TextAlignment MessageRojoAlignment
        {
            get { return messageRojoAlignment; }
            set
            {
                messageRojoAlignment = value;
                OnPropertyChanged(nameof(MessageRojoAlignment));
            }
        }

        public string CategoriaQR
        {
            get => categoriaQR;
            set
            {
                // Equal values return early, so no PropertyChanged is raised. The plain setters in
                // this class notify on every assignment.
                if (categoriaQR == value)
                {
                    return;
                }

                categoriaQR = value;
                OnPropertyChanged(nameof(CategoriaQR));
            }
        }

        public string NombreCasa
        {
            get => nombreCasa;
            set
            {
                if (nombreCasa == value)
                {
                    return;
                }

                nombreCasa = value;
                OnPropertyChanged(nameof(NombreCasa));
            }
        }

        public string ValorDetalleQR
        {
            get => valorDetalleQR;
            set
            {
                if (valorDetalleQR == value)
                {
                    return;
                }

                valorDetalleQR = value;
                OnPropertyChanged(nameof(ValorDetalleQR));
            }
        }

        /// <summary>
        /// Read-only outside the class. Only the methods here change it, by writing
        /// blAccessoPermitido.
        /// </summary>
        public short AccesoPermitido
        {
            get => blAccessoPermitido;

            private set => blAccessoPermitido = value;
        }

        public bool QRValidoAnimVisible
        {
            get => qrValidoAnimVisible;
            set
            {
                if (qrValidoAnimVisible == value)
                {
                    return;
                }

                qrValidoAnimVisible = value;
                OnPropertyChanged(nameof(QRValidoAnimVisible));
            }
        }

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy == value)
                {
                    return;
                }

                isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        public int RowSpanMoroso
        {
            get => rowSpanMoroso;
            set
            {
                if (rowSpanMoroso == value)
                {
                    return;
                }

                rowSpanMoroso = value;
                OnPropertyChanged(nameof(RowSpanMoroso));
            }
        }

        public bool Moroso
        {
            get => morosidad;
            set
            {
                if (morosidad == value)
                {
                    return;
                }

                morosidad = value;
                OnPropertyChanged(nameof(Moroso));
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

        public bool MostrarBotones
        {
            get { return mostrarBotones; }
            set
            {
                mostrarBotones = value;
                OnPropertyChanged(nameof(MostrarBotones));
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

        public bool IsVisibleFrameAmarilloDetalles
        {
            get { return isVisibleFrameAmarilloDetalles; }
            set
            {
                isVisibleFrameAmarilloDetalles = value;
                OnPropertyChanged(nameof(IsVisibleFrameAmarilloDetalles));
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

        public string TituloEstadoNoHayDatos
        {
            get { return tituloEstadoNoHayDatos; }
            set
            {
                tituloEstadoNoHayDatos = value;
                OnPropertyChanged(nameof(TituloEstadoNoHayDatos));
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

        public string EstadoRojoDatos
        {
            get { return estadoRojoDatos; }
            set
            {
                estadoRojoDatos = value;
                OnPropertyChanged(nameof(EstadoRojoDatos));
            }
        }

        public string EstadoAmarilloDatos
        {
            get { return estadoAmarilloDatos; }
            set
            {
                estadoAmarilloDatos = value;
                OnPropertyChanged(nameof(EstadoAmarilloDatos));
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

        /// <summary>
        /// Each assignment raises PropertyChanged, even when the same source is set again.
        /// </summary>
        public ImageSource LogoFracc { get { return logoFracc; } set { logoFracc = value; OnPropertyChanged(nameof(LogoFracc)); } }

        public string QRAccessStatusValue
        {
            get => qrAccessStatusValue;
            set
            {
                qrAccessStatusValue = value;
                OnPropertyChanged(nameof(QRAccessStatusValue));
            }
        }

        /// <summary>
        /// Token de la clave a consultar, el cual solo se recibe como parámetro de navegación
        /// </summary>
        public string TokenValue
        {
            get => tokenValue;
            set
            {
                tokenValue = value;
                OnPropertyChanged(nameof(TokenValue));
            }
        }

        /// <summary>
        /// Opens the QRDatosManuales route while holding IsBusy, so repeated taps during the wait
        /// and the navigation are ignored.
        /// </summary>
        private async Task MostrarPaginaCapturaManual()
        {
            if (!IsBusy)
            {
                try
                {
                    IsBusy = true;
                    // Waits 200 ms with IsBusy already true, before navigation begins.
                    await Task.Delay(200);
                    await Shell.Current.GoToAsync(nameof(Views.Guardia.QR.QRDatosManuales));
                }
                finally
                {
                    // Runs even if GoToAsync throws, so IsBusy never stays stuck at true and later
                    // calls are not ignored.
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// -1 means manual capture. Any other value, such as 0 or -2, stores the current record and
        /// raises MostrarPaginaDatosAdicionales with its QR key. For example, after a yellow result
        /// the button passes -2, infoQR is saved under infoQR.QR, and the page receives that
        /// string. Without a record or QR string, NoQRCodeDetected is raised instead.
        /// </summary>
        public void PermitirAcceso(short accesoPermitido)
        {
            if (accesoPermitido == -1)
            {
                // The navigation task is discarded, not awaited, so this method returns before the
                // page change completes.
                _ = MostrarPaginaCapturaManual();
                return;
            }

            if (infoQR != null && !string.IsNullOrEmpty(infoQR.QR))
            {
                // An existing key is overwritten and a new key is added, so scanning the same QR
                // again replaces the older record instead of failing on a duplicate key.
                if (DicInformacionQR.ContainsKey(infoQR.QR))
                {
                    DicInformacionQR[infoQR.QR] = infoQR;
                }
                else
                {
                    DicInformacionQR.Add(infoQR.QR, infoQR);
                }

                MostrarPaginaDatosAdicionales?.Invoke(this, infoQR.QR);
            }
            else
            {
                NoQRCodeDetected?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Resolves the URL-decoded "token" value as a key into DicInformacionQR. The stored
        /// record's QREnc becomes TokenValue, and the entry is then removed, so each key is
        /// consumed by one navigation. If the key is absent, TokenValue keeps its previous value.
        /// </summary>
        public void ApplyQueryAttributes(IDictionary<string, string> query)
        {
            string tokenId = null;
            string id = HttpUtility.UrlDecode(query["token"]);

            // Revisar si existe id del registro a editar para desplegarlo
            if (!string.IsNullOrEmpty(id) && DicInformacionQR.ContainsKey(id))
            {
                // The stored value must be a ResultadoInfoCodigoQR for this cast to succeed.
                tokenId = ((ResultadoInfoCodigoQR)DicInformacionQR[id]).QREnc;

                if (!string.IsNullOrEmpty(tokenId))
                {
                    LoadTokenValue(tokenId);
                }

                // Removed even when QREnc was empty. The bool result of Remove is discarded.
                _ = DicInformacionQR.Remove(id);
            }
        }

        /// <summary>
        /// Runs in the constructor and at the start of each refresh, so panels and buttons from a
        /// previous scan are not left showing while the new query runs.
        /// </summary>
        private void ResetValues()
        {
            QRValidoAnimVisible = false;
            StkNoInternetVisible = false;
            MostrarBotones = false;

            IsVisibleFrameDetalles = false;
            IsVisibleFrameNoHayDetalles = false;
            IsVisibleFrameAmarilloDetalles = false;
            IsVisibleFrameRojoDetalles = false;

            blAccessoPermitido = -1;

            MessageNoConnectionAlignment = TextAlignment.Center;
        }

        /// <summary>
        /// Null or empty values are ignored, so the previous token stays in place.
        /// </summary>
        private void LoadTokenValue(string tokenVal)
        {
            if (!string.IsNullOrEmpty(tokenVal))
            {
                TokenValue = tokenVal;
            }
        }

        /// <summary>
        /// Red result. The caller chooses the follow-up code: -1 for deleted, inactive or
        /// undetermined codes, and -2 for out of schedule. An undetermined code may come without a
        /// record, which leaves the details empty.
        /// </summary>
        private void MostrarEstatusRojo(ResultadoInfoCodigoQR data, string estatus, string mensaje, TextAlignment txtAl, short pblAccessoPermitido = -1)
        {
            blAccessoPermitido = pblAccessoPermitido;

            // Red fill resource, shared with the no-data and no-network presentations.
            StyleCirculoTipoVisitante = new Style(typeof(Grid))
            {
                BaseResourceKey = "FillElipseEstatusRed",
            };

            QRAccessStatusValue = estatus;
            EstadoRojoDatos = mensaje;
            MessageRojoAlignment = txtAl;

            ValorDetalleQR = data?.NombreDescripcion;
            CategoriaQR = data?.StrTipoVisitante;
            NombreCasa = data?.NombreCasaAutor;

            // Passing true shows the access buttons together with the red panel.
            CambiarVisibilidadFrames(() =>
            {
                IsVisibleFrameRojoDetalles = true;
            }, true);
        }

        /// <summary>
        /// Yellow result. The follow-up code is always -2. Unlike the red variant, it reads data
        /// without a null check.
        /// </summary>
        private void MostrarEstatusAmarillo(ResultadoInfoCodigoQR data, string estatus, string mensaje, TextAlignment txtAl)
        {
            blAccessoPermitido = -2;

            StyleCirculoTipoVisitante = new Style(typeof(Grid))
            {
                BaseResourceKey = "FillElipseEstatusYellow",
            };

            QRAccessStatusValue = estatus;
            EstadoAmarilloDatos = mensaje;
            MessageAmarilloAlignment = txtAl;

            ValorDetalleQR = data.NombreDescripcion;
            CategoriaQR = data.StrTipoVisitante;
            NombreCasa = data.NombreCasaAutor;

            // Buttons are shown, so the guard can still act on a yellow result.
            CambiarVisibilidadFrames(() =>
            {
                IsVisibleFrameAmarilloDetalles = true;
            }, true);
        }

        /// <summary>
        /// Handles the OK and QR_CODE_VIGENTE results. A record with a QR string leads either to
        /// the arrears warning or to the valid animation followed by an automatic hand-off. A
        /// missing record or QR string raises NoQRCodeDetected.
        /// </summary>
        private async Task MostrarEstatusVerde(ResultadoInfoCodigoQR data)
        {
            // IsBusy is cleared before the animation delay, so the busy state ends while the green
            // result is on screen.
            if (IsBusy)
            {
                IsBusy = false;
            }

            // Este QR es del tipo QR de visitante
            if (data != null && !string.IsNullOrEmpty(data.QR))
            {
                // 0 marks a valid code. The arrears branch below changes it to -2.
                blAccessoPermitido = 0;

                // In arrears: the circle stays green, but the yellow panel carries the arrears
                // message and the buttons are shown. The code does not navigate on its own here
                // and waits for the guard's choice.
                if (Moroso)
                {
                    blAccessoPermitido = -2;

                    StyleCirculoTipoVisitante = new Style(typeof(Grid))
                    {
                        BaseResourceKey = "FillElipseEstatusGreen",
                    };

                    QRAccessStatusValue = "QR Válido";
                    EstadoAmarilloDatos = "La propiedad presenta morosidad";
                    MessageAmarilloAlignment = TextAlignment.Center;
                    ValorDetalleQR = data.NombreDescripcion;
                    CategoriaQR = data.StrTipoVisitante;
                    NombreCasa = data.NombreCasaAutor;

                    // true keeps the buttons visible, so the guard must decide through
                    // PermitirAccesoCommand.
                    CambiarVisibilidadFrames(() =>
                    {
                        IsVisibleFrameAmarilloDetalles = true;
                    }, true);

                    await MostrarLogoFraccionamiento(data.ClaveFracc, "yellow");
                }
                else
                {
                    // Not in arrears: only the animation is shown, with the buttons hidden. After
                    // the delay, the record is stored and the additional-data event fires without
                    // any guard action.
                    StyleCirculoTipoVisitante = new Style(typeof(Grid))
                    {
                        BaseResourceKey = "FillElipseEstatusGreen",
                    };

                    QRAccessStatusValue = "QR Válido";
                    CategoriaQR = data.StrTipoVisitante;

                    CambiarVisibilidadFrames(() =>
                    {
                        QRValidoAnimVisible = true;
                    }, false);

                    // 700 ms lets the valid animation play before the screen changes.
                    await Task.Delay(700);// tiempo para que se reproduzca la animación

                    if (DicInformacionQR.ContainsKey(data.QR))
                    {
                        DicInformacionQR[data.QR] = data;
                    }
                    else
                    {
                        DicInformacionQR.Add(data.QR, data);
                    }

                    MostrarPaginaDatosAdicionales?.Invoke(this, data.QR);
                }
            }
            else
            {
                // Reached, for example, when the server answers OK but returns no record, because
                // infoQR is then null.
                NoQRCodeDetected?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Sets the code to -1 and always shows "Sin datos" as the header. The caller supplies the
        /// title and message. ExecuteRefresh passes false for permission and unrecognised errors,
        /// which hides the buttons.
        /// </summary>
        private void MostrarNoHayDetallesQR(string estatus, string mensaje, TextAlignment txtAl, bool mostrarBtns = true)
        {
            blAccessoPermitido = -1;

            StyleCirculoTipoVisitante = new Style(typeof(Grid))
            {
                BaseResourceKey = "FillElipseEstatusRed",
            };

            QRAccessStatusValue = "Sin datos";
            TituloEstadoNoHayDatos = estatus;
            EstadoNoHayDatos = mensaje;
            MessageNoConnectionAlignment = txtAl;

            CambiarVisibilidadFrames(() =>
            {
                IsVisibleFrameNoHayDetalles = true;
            }, mostrarBtns);
        }

        /// <summary>
        /// Leaves blAccessoPermitido untouched, so it keeps the -1 set by ResetValues at the start
        /// of the refresh. The buttons are hidden.
        /// </summary>
        private void MostrarNoHayRed(string estatus, string mensaje, TextAlignment txtAl)
        {
            StyleCirculoTipoVisitante = new Style(typeof(Grid))
            {
                BaseResourceKey = "FillElipseEstatusRed",
            };

            QRAccessStatusValue = "Sin conexión";
            TituloEstadoNoHayDatos = estatus;
            EstadoNoHayDatos = mensaje;

            CambiarVisibilidadFrames(() =>
            {
                IsVisibleFrameNoHayDetalles = true;
            }, false);

            // Set after CambiarVisibilidadFrames, because that method clears StkNoInternetVisible.
            // Setting it earlier would be undone.
            StkNoInternetVisible = true;
            MessageNoConnectionAlignment = txtAl;
        }

        /// <summary>
        /// Cambia controles controles grandes y la visibilidad de los botones para permitir o negar acceso. 
        /// </summary>
        private void CambiarVisibilidadFrames(Action fu, bool mostrarBtns)
        {
            // Each flag is written only when it is true. The setters notify on every assignment,
            // so this avoids redundant notifications for panels that are already hidden.
            if (IsVisibleFrameDetalles)
            {
                IsVisibleFrameDetalles = false;
            }
            if (IsVisibleFrameNoHayDetalles)
            {
                IsVisibleFrameNoHayDetalles = false;
            }
            if (IsVisibleFrameAmarilloDetalles)
            {
                IsVisibleFrameAmarilloDetalles = false;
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
            // Assigned unconditionally, so each status call decides button visibility afresh.
            MostrarBotones = mostrarBtns;
            // The caller's action runs last, so the single element it turns on is not cleared by
            // the resets above.
            fu();
        }

        /// <summary>
        /// Loads the condominium properties again and uses the logo only when exactly one
        /// condominium entry comes back. The base64 logo is decoded into imgFraccSeleccionado, and
        /// then UpdatedFraccImage is raised with controlLogo. A null result, a count other than
        /// one, or an empty logo returns without raising the event.
        /// </summary>
        private async Task MostrarLogoFraccionamiento(string claveFracc, string controlLogo)
        {
            var tempRes = await ObtenerPropiedadesCondominio();

            if (tempRes == null)
            {
                return;
            }

            var fracc = tempRes.InternalObject1;

            // With zero or several condominium entries, no logo can be chosen, so nothing is
            // shown.
            if (fracc == null || fracc.Count != 1)
            {
                return;
            }

            var datosFracc = fracc.FirstOrDefault();

            if (datosFracc == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(datosFracc.Logo))
            {
                byte[] imagenMini = Convert.FromBase64String(datosFracc.Logo);

                imgFraccSeleccionado = new Image();
                // The factory creates a new MemoryStream over the same bytes on each call, so the
                // image source can be read more than once.
                imgFraccSeleccionado.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(imagenMini));

                UpdatedFraccImage?.Invoke(this, controlLogo);
            }
        }

        /// <summary>
        /// Main flow: reset, load properties, query the QR, check arrears, then choose a
        /// presentation from res.Res. The IsBusy check drops overlapping runs, and the finally
        /// block releases it on every exit path.
        /// </summary>
        private async Task ExecuteRefresh()
        {
            try
            {
                if (!IsBusy)
                {
                    // Runs before IsBusy is raised, so the previous result is hidden as soon as a
                    // new query begins.
                    ResetValues();

                    IsBusy = true;

                    // Arrears state is cleared so it cannot carry over from the previous scan.
                    Moroso = false;
                    RowSpanMoroso = 1;

                    // Obtener lista de propiedades del fraccionamiento para consultar si la propiedad tiene morosidad. 
                    var tempRes = await ObtenerPropiedadesCondominio();

                    // Without the property list the arrears check cannot run, so the method stops
                    // before querying the QR. The finally block clears IsBusy.
                    if (tempRes.InternalObject1 == null)
                    {
                        MostrarNoHayDetallesQR("QR sin validar", "No se puede cargar la lista de propiedades del fraccionamiento.", TextAlignment.Start);

                        return;
                    }

                    // Queries the QR information for TokenValue. res.Res carries the result code
                    // and res.InternalObject the record, which may be null.
                    var res = await ExecuteFunction<ResultadoInfoCodigoQR, string>(businessLogic.GetQrInfo, TokenValue);

                    if (res.InternalObject != null)
                    {
                        infoQR = res.InternalObject;

                        // Si el registro no es de un proveedor de servicios domésticos, entonces buscar morosidad.
                        if (string.IsNullOrEmpty(infoQR.CodTipoVisitante) || infoQR.CodTipoVisitante.CompareTo("SERVICIO_DOMESTICO") != 0)
                        {
                            // Revisar morosidad en la lista de propiedades obtenida del servicio web
                            try
                            {
                                // Keeps the properties of the QR's condominium, then matches
                                // IDPropiedad in text form against ClaveCasaAutor. For example, an
                                // IDPropiedad of 15 matches ClaveCasaAutor "15". A matching
                                // property with EstatusMorosidad 1 sets Moroso and a row span of
                                // 2. Domestic-service codes skip this check, and so do records
                                // with an empty CodTipoVisitante.
                                var propiedades = tempRes.InternalObject2.Where(x => x.ClaveFracc == infoQR.ClaveFracc);

                                if (tempRes.InternalObject2 != null && propiedades != null && propiedades.Count() > 0)
                                {
                                    var propiedadEncontrada = propiedades.ToList().FirstOrDefault(x => x.IDPropiedad.ToString() == infoQR.ClaveCasaAutor);

                                    if (propiedadEncontrada != null && propiedadEncontrada.EstatusMorosidad == 1)
                                    {
                                        Moroso = true;
                                        RowSpanMoroso = 2;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // Any exception in the check is treated as not in arrears, and the
                                // refresh continues.
                                Moroso = false;
                                RowSpanMoroso = 1;
                            }
                        }
                    }
                    else
                    {
                        // With no record, PermitirAcceso and MostrarEstatusVerde raise
                        // NoQRCodeDetected instead of navigating.
                        infoQR = null;
                    }

                    // Both codes go to the green path, whether or not a record came back.
                    // MostrarEstatusVerde itself handles a missing record.
                    if (res.Res == GlobalConstants.OK || res.Res == GlobalConstants.QR_CODE_VIGENTE)
                    {
                        await MostrarEstatusVerde(infoQR);
                    }
                    else
                    {
                        // Cleared before the non-green presentations, which then run with the busy
                        // state already off.
                        IsBusy = false;

                        switch (res.Res)
                        {
                            case GlobalConstants.GENERAL_ERROR:
                                // false hides the buttons, so no access action is offered when
                                // permissions cannot be checked.
                                MostrarNoHayDetallesQR("QR sin validar", "No se pueden validar los permisos para consultar códigos QR.\nFavor de validarlo con el administrador del fraccionamiento.", TextAlignment.Start, false);
                                break;
                            case GlobalConstants.SERVER_CONNECTION_TIMEOUT:   // Sin acceso a internet o no hay comunicación con el servicio web del servidor. 
                                MostrarNoHayRed("QR sin validar", "No se puede contactar al servidor.\nVerifique los parámetros de red / WiFi del dispositivo.", TextAlignment.Start);
                                break;
                            case GlobalConstants.SERVER_CONNECTION_FAILURE:
                                MostrarNoHayRed("QR sin validar", "No se puede contactar al servidor.\nVerifique su conexión a Internet y/o los parámetros de red - WiFi del dispositivo.", TextAlignment.Start);
                                break;
                            case GlobalConstants.NO_INTERNET_DETECTED:
                                MostrarNoHayRed("QR sin validar", "No hay conexión a Internet.\nVerifique los parámetros de red - WiFi de su dispositivo.", TextAlignment.Start);
                                break;
                            // Errores menores / manejados
                            case GlobalConstants.INVALID_ENCRYPTED_VALUE:   // El código qr no existe en el dispositivo
                                MostrarNoHayDetallesQR("QR inexistente", "El código QR no es válido.", TextAlignment.Center);
                                break;
                            case GlobalConstants.EXCEPTION_AT_SERVER_SIDE:      // Error al obtener la información de la base de datos
                                MostrarNoHayDetallesQR("QR sin validar", "Ocurrió un error al intentar obtener la información del código QR.", TextAlignment.Start);
                                break;
                            // -------------------------------------------------------------------------
                            case GlobalConstants.QR_CODE_FOUND_MULTIPLE_TIMES:
                                // Multiple matches are shown as yellow, with the returned record's
                                // details and logo.
                                MostrarEstatusAmarillo(res.InternalObject, "QR sin validar", "No se puede establecer el estado del código QR.", TextAlignment.Start);
                                await MostrarLogoFraccionamiento(res.InternalObject.ClaveFracc, "yellow");
                                break;
                            // -------------------------------------------------------------------------
                            case GlobalConstants.QR_CODE_NOT_FOUND_FOR_THE_GIVEN_FRACC:   // Error de QR de fraccionamiento ajeno
                                MostrarNoHayDetallesQR("QR erróneo", "El código QR no corresponde a este fraccionamiento.", TextAlignment.Start);
                                break;
                            // -------------------------------------------------------------------------
                            case GlobalConstants.DEVICE_DOESNOT_HAVE_ACCESS_TO_FRACC:   // QR de un fraccionamiento no registrado en el dispositivo
                                MostrarNoHayDetallesQR("QR inválido", "El código QR no corresponde a ningún fraccionamiento registrado en este dispositivo.", TextAlignment.Start);
                                break;
                            // -------------------------------------------------------------------------
                            case GlobalConstants.DEVICE_IS_NO_LONGER_AUTHORIZED:
                                MostrarNoHayDetallesQR("QR sin validar", "Este dispositivo no tiene permisos para consultar códigos QR.\nFavor de validarlo con el administrador del fraccionamiento.", TextAlignment.Start, false);
                                // After the message is shown, stored credentials are cleared,
                                // because this device is no longer authorised.
                                await ClearUsernameCredentials();
                                break;
                            case GlobalConstants.SERVER_CANNOT_CALL_REST_FUNCTION:      // Error debido a que el servicio web no envió la información del código QR. 
                                MostrarNoHayDetallesQR("QR sin validar", "Ocurrió un error al intentar obtener la información del código QR.\nRegresar a la pantalla anterior y volver a intentar escanearlo.", TextAlignment.Start);
                                break;
                            // -------------------------------------------------------------------------
                            case GlobalConstants.QR_CODE_UNDETERMINED_STATUS:
                                // The record may be missing here. The logo is requested only when
                                // a record with a ClaveFracc is present.
                                MostrarEstatusRojo(res.InternalObject, "QR Indeterminado", "No se puede determinar el estado de este código QR.", TextAlignment.Start, -1);
                                if (res.InternalObject != null && !string.IsNullOrEmpty(res.InternalObject.ClaveFracc))
                                {
                                    await MostrarLogoFraccionamiento(res.InternalObject.ClaveFracc, "red");
                                }
                                break;
                            // -------------------------------------------------------------------------
                            case GlobalConstants.QR_CODE_VENCIDO:   // QR vencido
                                try
                                {
                                    // Expects the local expiry in the form "dd/MM/yyyy H:mm:ss"
                                    // under the invariant culture. "hh:mm tt" renders a 12-hour
                                    // clock, so 17:30:00 appears as 05:30 followed by the current
                                    // culture's PM designator.
                                    var strToDate = DateTime.ParseExact(res.InternalObject.StrValidoHastaFechaLocal, "dd/MM/yyyy H:mm:ss", CultureInfo.InvariantCulture);
                                    MostrarEstatusAmarillo(res.InternalObject, "QR Expirado", "Este código QR expiró el " + strToDate.ToString("dd/MM/yyyy") + " a las " + strToDate.ToString("hh:mm tt"), TextAlignment.Start);
                                }
                                catch (Exception)
                                {
                                    // If the expiry text does not parse, a generic expired message
                                    // is shown instead.
                                    MostrarEstatusAmarillo(res.InternalObject, "QR Expirado", "Este código QR ya expiró.", TextAlignment.Start);
                                }
                                await MostrarLogoFraccionamiento(res.InternalObject.ClaveFracc, "yellow");
                                break;
                            // -------------------------------------------------------------------------
                            case GlobalConstants.QR_CODE_BORRADO:   // QR Borrado
                                MostrarEstatusRojo(res.InternalObject, "QR Borrado", "Este código QR fue borrado por el residente.", TextAlignment.Start, -1);
                                await MostrarLogoFraccionamiento(res.InternalObject.ClaveFracc, "red");
                                break;
                            // -------------------------------------------------------------------------
                            case GlobalConstants.QR_CODE_FUERA_HORARIO:   // QR fuera de horario
                                // Turns the DiasAcceso bit mask into the Spanish list of allowed
                                // days.
                                var dias_semana = ObtenerTestoDias(res.InternalObject.DiasAcceso);
                                string mensaje = "Este código QR sólo permite el acceso los días " + dias_semana;
                                // If either time fails to parse, the empty catch leaves the
                                // message with only the days.
                                try
                                {
                                    var strToFromDate = DateTime.ParseExact(res.InternalObject.StrValidoDesdeFechaLocal, "dd/MM/yyyy H:mm:ss", CultureInfo.InvariantCulture);
                                    var strToToDate = DateTime.ParseExact(res.InternalObject.StrValidoHastaFechaLocal, "dd/MM/yyyy H:mm:ss", CultureInfo.InvariantCulture);
                                    mensaje += $" en un horario de {strToFromDate:hh:mm tt} a {strToToDate:hh:mm tt}";
                                }
                                catch (Exception)
                                {

                                }
                                // -2 marks the out-of-schedule case, as the red method's
                                // description lays out.
                                MostrarEstatusRojo(res.InternalObject, "QR Fuera de horario", mensaje, TextAlignment.Start, -2);
                                await MostrarLogoFraccionamiento(res.InternalObject.ClaveFracc, "red");
                                break;
                            case GlobalConstants.QR_CODE_INACTIVO:   // QR inactivo
                                MostrarEstatusRojo(res.InternalObject, "QR Inactivo", "Este código QR ha sido desactivado por el residente.", TextAlignment.Start, -1);
                                await MostrarLogoFraccionamiento(res.InternalObject.ClaveFracc, "red");
                                break;
                            // -------------------------------------------------------------------------
                            case GlobalConstants.QR_CODE_USADO:
                                MostrarEstatusAmarillo(res.InternalObject, "QR Usado previamente", "Este código QR ya fue usado anteriormente.", TextAlignment.Start);
                                await MostrarLogoFraccionamiento(res.InternalObject.ClaveFracc, "yellow");
                                break;
                            // Any unrecognised code gets the permission message with the buttons
                            // hidden.
                            default:
                                MostrarNoHayDetallesQR("QR sin validar", "No se pudieron validar los permisos para consultar códigos QR.\nFavor de validarlo con el administrador del fraccionamiento.", TextAlignment.Start, false);
                                break;
                        }
                    }
                }
            }
            finally
            {
                // Also runs after the early return for a missing property list and after any
                // exception, so IsBusy never stays true.
                if (IsBusy)
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Bits 1, 2, 4, 8, 16, 32 and 64 select Monday to Sunday, and any higher bits are ignored.
        /// A mask of 0 yields an empty string. For example, 21 (1+4+16) gives "Lunes, Miércoles y
        /// Viernes".
        /// </summary>
        private string ObtenerTestoDias(int diasAcceso)
        {
            StringBuilder outTexto = new StringBuilder();

            var lsDias = new List<string>();

            if ((diasAcceso & 1) == 1)
            {
                lsDias.Add("Lunes");
            }
            if ((diasAcceso & 2) == 2)
            {
                lsDias.Add("Martes");
            }
            if ((diasAcceso & 4) == 4)
            {
                lsDias.Add("Miércoles");
            }
            if ((diasAcceso & 8) == 8)
            {
                lsDias.Add("Jueves");
            }
            if ((diasAcceso & 16) == 16)
            {
                lsDias.Add("Viernes");
            }
            if ((diasAcceso & 32) == 32)
            {
                lsDias.Add("Sábado");
            }
            if ((diasAcceso & 64) == 64)
            {
                lsDias.Add("Domingo");
            }

            int len = lsDias.Count;

            // One day is written alone, and two days are joined with " y ", for example "Lunes y
            // Martes".
            if (len == 1)
            {
                outTexto.Append(lsDias[0]);
            }
            else if (len == 2)
            {
                outTexto.Append(lsDias[0]);
                outTexto.Append(" y ");
                outTexto.Append(lsDias[1]);
            }
            else if (len > 2)
            {
                for (int i = 0; i < len; i++)
                {
                    outTexto.Append(lsDias[i]);

                    // " y " goes before the last day and ", " between the earlier ones. With three
                    // days: at i=0, i+1=1<2 adds ", "; at i=1, i+1=2 equals len-1 and adds " y ";
                    // at i=2 nothing is added.
                    if (i + 1 == len - 1)
                    {
                        outTexto.Append(" y ");
                    }
                    else if (i + 1 < len - 1)
                    {
                        outTexto.Append(", ");
                    }
                }
            }

            return outTexto.ToString();
        }
    }
}
