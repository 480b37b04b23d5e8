using com.obmevel.fenvimex.Common;
using com.obmevel.fenvimex.Containers.DB;
using com.obmevel.fenvimex.DB;
using com.obmevel.fenvimex.ImageManipulation.Class;
using com.obmevel.fenvimex.Models;
using com.obmevel.SharedElementsNetCore.Containers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using com.obmevel.SharedElementsNetCore.Global;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    /// <summary>
    /// Shared part of the four access data pages (QR and manual, entry and exit): the captured
    /// fields, the three photos, the mandatory fields and the save on the server. The direction
    /// ("ENTRADA" or "SALIDA") is passed to GuardarAcceso by each page's view model.
    /// </summary>
    class QRDatosAccesoViewModel : ItemViewModelParent
    {
        public Func<string, Task<bool>> PreguntarConfirmacion;
        public Func<string, Task> MostrarMensaje;

        public EventHandler UpdatedFraccImage;
        public EventHandler<ImageSource> UpdatedFotoIDPeatonal;
        public EventHandler<ImageSource> UpdatedFotoIDPeatonalOrig;
        public EventHandler<ImageSource> UpdatedFotoIDVehiculo;
        public EventHandler<ImageSource> UpdatedFotoIDVehiculoOrig;
        public EventHandler<ImageSource> UpdatedFotoPlacas;
        public EventHandler<ImageSource> UpdatedFotoPlacasOrig;

        public Image imgFraccSeleccionado { get; set; }

        /// <summary>
        /// Key of this access in DicInformacionQR; null on the manual pages, which store nothing
        /// there.
        /// </summary>
        protected string Token { get; set; }

        private ResultadoInfoCodigoQR infoQR;
        private ICommand fotoCommand;
        private ICommand fotoRetakeCommand;
        private ICommand resetColoresPickerColorCommand;

        private bool isBusy;
        private string tipoAccesoVisitante = "PEATONAL";
        private string nombreFraccionamiento;
        private string nombreVisitante;
        private string placas;
        private string marcaVehiculo;
        private string colorVehiculo;
        private string numTarjeton;
        private string numCajon;
        private string detallesAdicionales;
        private Color colorPickerColores = (Color)Application.Current.Resources["LightThemeTextColor3"];

        /// <summary>
        /// Takes a photo; the parameter is TomarFoto's tipoImagen (IDPEATONAL1, IDVEHICULO1 or
        /// PLACAS1), given by the button's CommandParameter.
        /// </summary>
        public ICommand FotoCommand => fotoCommand ??
            (fotoCommand = new Command<string>(async (tipo) => await Shell.Current.GoToAsync($"TomarFoto?tipoImagen={tipo}")));

        /// <summary>
        /// Shows the photo already taken, from where it can be taken again.
        /// </summary>
        public ICommand FotoRetakeCommand => fotoRetakeCommand ??
            (fotoRetakeCommand = new Command<string>(async (tipo) => await Shell.Current.GoToAsync($"RevisarFotoCapturada?tipoImagen={tipo}")));

        public ICommand ResetColoresPickerColorCommand => resetColoresPickerColorCommand ??
            (resetColoresPickerColorCommand = new Command(() => ColorPickerColores = (Color)Application.Current.Resources["LightThemeTextColor3"]));

        /// <summary>
        /// The pass of a QR access, as the status page left it in DicInformacionQR.
        /// </summary>
        public ResultadoInfoCodigoQR InfoQR
        {
            get => infoQR;
            set { infoQR = value; OnPropertyChanged(nameof(InfoQR)); }
        }

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy == value)
                    return;

                isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// "PEATONAL" or "VEHICULO", the names of TipoAccesoVisitanteEnum; it decides which fields
        /// and photos are shown and which are mandatory.
        /// </summary>
        public string TipoAccesoVisitante
        {
            get => tipoAccesoVisitante;
            set
            {
                if (tipoAccesoVisitante == value)
                    return;

                tipoAccesoVisitante = value;
                OnPropertyChanged(nameof(TipoAccesoVisitante));
                OnPropertyChanged(nameof(EsPeatonal));
                OnPropertyChanged(nameof(EsVehiculo));
            }
        }

        public bool EsPeatonal => tipoAccesoVisitante == "PEATONAL";

        public bool EsVehiculo => tipoAccesoVisitante == "VEHICULO";

        public string NombreFraccionamiento
        {
            get => nombreFraccionamiento;
            set { nombreFraccionamiento = value; OnPropertyChanged(nameof(NombreFraccionamiento)); }
        }

        public string NombreVisitante
        {
            get => nombreVisitante;
            set { nombreVisitante = value; OnPropertyChanged(nameof(NombreVisitante)); }
        }

        public string Placas
        {
            get => placas;
            set { placas = value; OnPropertyChanged(nameof(Placas)); }
        }

        public string MarcaVehiculo
        {
            get => marcaVehiculo;
            set { marcaVehiculo = value; OnPropertyChanged(nameof(MarcaVehiculo)); }
        }

        /// <summary>
        /// Set by the page from the colour picker's selected item.
        /// </summary>
        public string ColorVehiculo
        {
            get => colorVehiculo;
            set { colorVehiculo = value; OnPropertyChanged(nameof(ColorVehiculo)); }
        }

        public string NumTarjeton
        {
            get => numTarjeton;
            set { numTarjeton = value; OnPropertyChanged(nameof(NumTarjeton)); }
        }

        public string NumCajon
        {
            get => numCajon;
            set { numCajon = value; OnPropertyChanged(nameof(NumCajon)); }
        }

        public string DetallesAdicionales
        {
            get => detallesAdicionales;
            set { detallesAdicionales = value; OnPropertyChanged(nameof(DetallesAdicionales)); }
        }

        /// <summary>
        /// Title colour of the colour picker: red while the colour is missing and mandatory.
        /// </summary>
        public Color ColorPickerColores
        {
            get => colorPickerColores;
            set { colorPickerColores = value; OnPropertyChanged(nameof(ColorPickerColores)); }
        }

        /// <summary>
        /// Serves IQueryAttributable on the QR pages: the "token" query value is the pass's key in
        /// DicInformacionQR; the record stays there until RemoveQR. Shell applies the query again
        /// when the guard comes back from the camera: the pass is taken the first time only.
        /// </summary>
        public void ApplyQueryAttributes(IDictionary<string, string> query)
        {
            Token = HttpUtility.UrlDecode(query["token"]);
            if (InfoQR == null && !string.IsNullOrEmpty(Token) && DicInformacionQR.ContainsKey(Token))
            {
                InfoQR = (ResultadoInfoCodigoQR)DicInformacionQR[Token];
                // The pass may say how the visitor comes; the guard can still change it.
                TipoAccesoVisitante = InfoQR.TipoAccesoVisitante ?? TipoAccesoVisitante;
            }
        }

        /// <summary>
        /// Drops this access's record from DicInformacionQR together with its photo bytes.
        /// </summary>
        public void RemoveQR()
        {
            if (!string.IsNullOrEmpty(Token) && DicInformacionQR.ContainsKey(Token))
            {
                DicInformacionQR[Token].BorrarMemoriaImagenes();
                DicInformacionQR.Remove(Token);
            }
        }

        public void EraseFiles()
        {
            foreach (var nombreFoto in new[] { "FOTOIDPEATONAL1.jpg", "FOTOIDVEHICULO1.jpg", "FOTOPLACAS1.jpg" })
            {
                try
                {
                    File.Delete(Path.Combine(FileSystem.AppDataDirectory, nombreFoto));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns null both when the photo was not taken and when it cannot be read.
        /// </summary>
        protected byte[] LeerFoto(string nombreFoto)
        {
            try
            {
                string archivo = Path.Combine(FileSystem.AppDataDirectory, nombreFoto);
                return File.Exists(archivo) ? File.ReadAllBytes(archivo) : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Puts each photo taken as a thumbnail on its button, or the placeholder icon when there
        /// is none; runs on every appearance, so a photo just taken shows on return.
        /// </summary>
        protected void CargarFotos()
        {
            CargarFoto("FOTOIDPEATONAL1.jpg", UpdatedFotoIDPeatonal, UpdatedFotoIDPeatonalOrig);
            CargarFoto("FOTOIDVEHICULO1.jpg", UpdatedFotoIDVehiculo, UpdatedFotoIDVehiculoOrig);
            CargarFoto("FOTOPLACAS1.jpg", UpdatedFotoPlacas, UpdatedFotoPlacasOrig);
        }

        private void CargarFoto(string nombreFoto, EventHandler<ImageSource> conFoto, EventHandler<ImageSource> sinFoto)
        {
            var imagen = LeerFoto(nombreFoto);
            if (imagen != null)
            {
                byte[] miniatura = new ImageResizerFunctions().ResizeImage(imagen, 90, 90);
                conFoto?.Invoke(this, ImageSource.FromStream(() => new MemoryStream(miniatura)));
            }
            else
            {
                sinFoto?.Invoke(this, new FontImageSource
                {
                    Glyph = "\uE76D",
                    FontFamily = "Sync FontIcons.ttf#",
                    Size = 30,
                    Color = (Color)Application.Current.Resources["LightThemeTextColor3"]
                });
            }
        }

        /// <summary>
        /// Shows the community's name and logo from the local cache and returns the cache (both
        /// items null unless it holds exactly one community).
        /// </summary>
        protected async Task<Tuplos<List<FraccionamientosTableDB>, List<PropiedadesTableDB>>> CargarFraccionamiento()
        {
            var datos = await ObtenerPropiedadesCondominio();
            var fracc = datos.InternalObject1?.FirstOrDefault();
            if (fracc != null)
            {
                NombreFraccionamiento = fracc.NombreFraccionamiento;
                if (!string.IsNullOrEmpty(fracc.Logo))
                {
                    byte[] imagenMini = Convert.FromBase64String(fracc.Logo);
                    imgFraccSeleccionado = new Image { Source = ImageSource.FromStream(() => new MemoryStream(imagenMini)) };
                    UpdatedFraccImage?.Invoke(this, null);
                }
            }
            return datos;
        }

        /// <summary>
        /// Reads a mandatory-field mask stored by ConfiguracionViewModel as a decimal string;
        /// the default stands while nothing valid is stored.
        /// </summary>
        protected ulong LeerCamposObligatorios(string llave, ulong valorInicial)
        {
            var propiedades = Application.Current.Properties;
            if (propiedades != null && propiedades.ContainsKey(llave) && ulong.TryParse(propiedades[llave] as string, out ulong valor))
            {
                return valor;
            }
            return valorInicial;
        }

        /// <summary>
        /// Names the entry's mandatory fields (Properties "fenvimexpermentrada", 35 when unset)
        /// that are still empty. Bit 1 applies to pedestrians; bits 2 to 64 to vehicles, as the
        /// settings page labels them.
        /// </summary>
        protected List<string> ValidarCamposEntrada()
        {
            ulong campos = LeerCamposObligatorios("fenvimexpermentrada", 35ul);
            var faltantes = new List<string>();

            if (EsPeatonal && (campos & 1ul) != 0 && LeerFoto("FOTOIDPEATONAL1.jpg") == null)
                faltantes.Add("Fotografía Id credencial");
            if (EsVehiculo)
            {
                if ((campos & 2ul) != 0 && LeerFoto("FOTOIDVEHICULO1.jpg") == null)
                    faltantes.Add("Fotografía Id credencial");
                if ((campos & 4ul) != 0 && LeerFoto("FOTOPLACAS1.jpg") == null)
                    faltantes.Add("Fotografía Placas");
                if ((campos & 8ul) != 0 && string.IsNullOrWhiteSpace(MarcaVehiculo))
                    faltantes.Add("Marca");
                if ((campos & 16ul) != 0 && string.IsNullOrWhiteSpace(ColorVehiculo))
                {
                    faltantes.Add("Color");
                    ColorPickerColores = (Color)Application.Current.Resources["FontColorRed"];
                }
                if ((campos & 32ul) != 0 && string.IsNullOrWhiteSpace(NumTarjeton))
                    faltantes.Add("Número tarjetón");
                if ((campos & 64ul) != 0 && string.IsNullOrWhiteSpace(NumCajon))
                    faltantes.Add("Número cajón estacionamiento");
            }
            return faltantes;
        }

        /// <summary>
        /// Names the exit's mandatory fields (Properties "fenvimexpermsalida", 2 when unset) that
        /// are still empty: bit 1 visitor name, bit 2 card number, both for vehicles only.
        /// </summary>
        protected List<string> ValidarCamposSalida(string nombre)
        {
            ulong campos = LeerCamposObligatorios("fenvimexpermsalida", 2ul);
            var faltantes = new List<string>();

            if (EsVehiculo && (campos & 1ul) != 0 && string.IsNullOrWhiteSpace(nombre))
                faltantes.Add("Nombre visitante");
            if (EsVehiculo && (campos & 2ul) != 0 && string.IsNullOrWhiteSpace(NumTarjeton))
                faltantes.Add("Número tarjetón");
            return faltantes;
        }

        /// <summary>
        /// Tells the guard which mandatory fields are still empty, with the busy indicator off;
        /// true when there is any, so the save stops.
        /// </summary>
        protected async Task<bool> AvisarFaltantes(List<string> faltantes)
        {
            if (faltantes.Count == 0)
                return false;
            IsBusy = false;
            await MostrarMensaje("Favor de completar los datos obligatorios:\n" + string.Join("\n", faltantes));
            return true;
        }

        /// <summary>
        /// Fills the fields every access carries: the guard on duty, the UTC time and the photos
        /// of the chosen access type.
        /// </summary>
        protected async Task<(string idGuardia, string nombreGuardia, string fechaAccesoUTC)> CompletarDatosAcceso(IResultadoInfoBase datos)
        {
            string idGuardia = string.Empty;
            string nombreGuardia = string.Empty;
            var propiedades = Application.Current.Properties;
            if (propiedades != null && propiedades.ContainsKey("fenvimexguardiaactivo"))
            {
                idGuardia = (string)propiedades["fenvimexguardiaactivo"];
            }

            var guardia = await (await FenviMexDB.Instance).ObtenerGuardia(idGuardia);
            if (guardia != null)
            {
                // Parts holding "N/D" are left out, as on the Accesos tab.
                nombreGuardia = string.Join(" ", new[] { guardia.Nombre, guardia.ApellidoPaterno, guardia.ApellidoMaterno }
                    .Where(x => !string.IsNullOrEmpty(x) && !x.ToUpper().Contains("N/D")));
            }

            datos.ResizedImageArrayCredencialPeatonal = EsPeatonal ? LeerFoto("FOTOIDPEATONAL1.jpg") : null;
            datos.ResizedImageArrayCredencialVehiculo = EsVehiculo ? LeerFoto("FOTOIDVEHICULO1.jpg") : null;
            datos.ResizedImageArrayPlacas = EsVehiculo ? LeerFoto("FOTOPLACAS1.jpg") : null;

            return (idGuardia, nombreGuardia, DateTime.UtcNow.ToString("dd/MM/yyyy H:mm:ss", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sends the access and tells the result. On success the log is marked for reload, the
        /// photos and the QR record are dropped and the guard is back on Accesos; on failure the
        /// page stays so the guard can correct and retry.
        /// </summary>
        protected async Task GuardarAcceso(string tipoAcceso, ResultadoInfoCodigoQR datosQR, AccesoManualContainer datosManual)
        {
            string tabla = string.Empty;
            var propiedades = Application.Current.Properties;
            if (propiedades != null && propiedades.ContainsKey("fenvimextabla"))
            {
                tabla = (string)propiedades["fenvimextabla"];
            }

            var finalRes = await ExecuteFunction<string, string, string, ResultadoInfoCodigoQR, AccesoManualContainer>(businessLogic.RegistrarAcceso, tabla, tipoAcceso, datosQR, datosManual);

            datosQR?.BorrarMemoriaImagenes();
            datosManual?.BorrarMemoriaImagenes();
            if (finalRes.Res != GlobalConstants.OK)
            {
                IsBusy = false;
            }
            switch (finalRes.Res)
            {
                case GlobalConstants.OK:
                    RefreshBitacora = true;
                    RemoveQR();
                    EraseFiles();
                    await MostrarMensaje((tipoAcceso == "ENTRADA" ? "Entrada" : "Salida") + " registrada.\nRegresando al menú principal");
                    await Shell.Current.GoToAsync("//Accesos");
                    break;
                case GlobalConstants.SERVER_CONNECTION_TIMEOUT:
                    await MostrarMensaje("No se puede contactar al servidor.\nVerifique los parámetros de red / WiFi del dispositivo.");
                    break;
                case GlobalConstants.SERVER_CONNECTION_FAILURE:
                    await MostrarMensaje("No se puede contactar al servidor.\nVerifique su conexión a Internet y/o los parámetros de red - WiFi del dispositivo.");
                    break;
                case GlobalConstants.NO_INTERNET_DETECTED:
                    await MostrarMensaje("No hay conexión a Internet.\nVerifique los parámetros de red - WiFi de su dispositivo.");
                    break;
                case GlobalConstants.INVALID_ENCRYPTED_VALUE:
                case GlobalConstants.CANNOT_ENCRYPT_VAL_VALUE:
                case GlobalConstants.INVALID_TABLE_VALUE:
                    await MostrarMensaje("No se pudo grabar la información.\nLos valores de seguridad no corresponden.\nFavor de contactar a su administrador");
                    break;
                case GlobalConstants.DEVICE_IS_NO_LONGER_AUTHORIZED:
                    await MostrarMensaje("Este dispositivo no está autorizado para realizar cambios.\nFavor de contactar a su administrador");
                    await ClearUsernameCredentials();
                    await Shell.Current.GoToAsync("//Accesos");
                    break;
                case GlobalConstants.INVALID_INPUT_PARAMETER:
                    await MostrarMensaje("Al menos uno de los valores provistos no es válido.\nFavor de revisarlos y volver a intentar.");
                    break;
                case GlobalConstants.ERROR_CANT_SAVE_PHOTO:
                    await MostrarMensaje("No se pudieron grabar las fotografías.\nOcurrió un problema del lado del servidor.\nFavor de contactar a su administrador");
                    break;
                case GlobalConstants.CANNOT_REGISTER_QR_ENTRANCE:
                    await MostrarMensaje("No se pudo registrar el acceso con este código QR.\nFavor de capturar el acceso de forma manual.");
                    break;
                case GlobalConstants.INVALID_LICENCE_PLATES:
                    await MostrarMensaje("Las placas exceden el tamaño permitido.\nFavor de abreviar y volver a intentar.");
                    break;
                case GlobalConstants.INVALID_NUM_TARJETON:
                    await MostrarMensaje("El número de tarjetón excede el tamaño permitido.\nFavor de abreviar y volver a intentar.");
                    break;
                case GlobalConstants.INVALID_CLAVE_CASA:
                    await MostrarMensaje("La propiedad a visitar no corresponde a este fraccionamiento.\nFavor de seleccionarla nuevamente.");
                    break;
                case GlobalConstants.INVALID_VEHICLE_BRAND:
                    await MostrarMensaje("La marca del vehículo excede el tamaño permitido.\nFavor de abreviar y volver a intentar.");
                    break;
                case GlobalConstants.INVALID_VEHICLE_COLOR:
                    await MostrarMensaje("El color del vehículo no es válido.\nFavor de seleccionarlo nuevamente.");
                    break;
                case GlobalConstants.INVALID_NUM_CAJON:
                    await MostrarMensaje("El número de cajón excede el tamaño permitido.\nFavor de abreviar y volver a intentar.");
                    break;
                case GlobalConstants.INVALID_ADDITIONAL_DETAILS:
                    await MostrarMensaje("Los detalles adicionales exceden el tamaño permitido.\nFavor de abreviar y volver a intentar.");
                    break;
                case GlobalConstants.CANT_GET_LOCAL_TIME:
                    await MostrarMensaje("No se pudo obtener la hora local del fraccionamiento.\nFavor de volver a intentar.");
                    break;
                case GlobalConstants.INVALID_TIPO_ACCESO:
                    await MostrarMensaje("El tipo de acceso no es válido.\nFavor de seleccionar peatonal o vehicular.");
                    break;
                default:
                    await MostrarMensaje("No se pudo grabar la información.\nOcurrió un problema del lado del servidor.\nFavor de contactar a su administrador");
                    break;
            }
        }
    }
}
