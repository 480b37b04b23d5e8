/*
 * Backs a detail page for one access-log record of a fraccionamiento. ExecuteRefresh, run through
 * GetPageDataCommand, loads the fraccionamiento with ObtenerPropiedadesCondominio, decodes its
 * logo and copies the fields of RegistroBitacora into bindable properties. Those properties raise
 * PropertyChanged only when a value changes. Photos are read from fixed file names in the app data
 * directory, shrunk to 90 by 90 and pushed to the view through events instead of bindings. Every
 * load failure shows a message through the MostrarMensaje delegate and then navigates back one
 * page. The constructor must run first, because the refresh reuses the entry and exit icons and
 * the chip colors that it prepares.
 */
using com.obmevel.fenvimex.Containers.DB;
using com.obmevel.fenvimex.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

using com.obmevel.fenvimex.ImageManipulation.Class;
using com.obmevel.fenvimex.Common;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    /// <summary>
    /// RegistroBitacora and ObtenerPropiedadesCondominio are used but not declared in this class,
    /// so they come from ItemViewModelParent or its own base types.
    /// </summary>
    internal class DetalleRegistroBitacoraViewModel : ItemViewModelParent
    {

        /// <summary>
        /// The view assigns this callback to show a message. MostrarMensajeError invokes it
        /// directly, so it must be set before ExecuteRefresh reaches any error path, otherwise the
        /// call throws NullReferenceException.
        /// </summary>
        public Func<string, Task> MostrarMensaje;

        /// <summary>
        /// These events push images to the view. UpdatedFraccImage carries no payload, so its
        /// handler has to read imgFraccSeleccionado. The three photo events carry the resized
        /// ImageSource as their argument. Each is raised with ?. so having no subscriber is
        /// allowed.
        /// </summary>
        public EventHandler UpdatedFraccImage;
        public EventHandler<ImageSource> UpdatedFotoIDPeatonal;
        public EventHandler<ImageSource> UpdatedFotoIDVehiculo;
        public EventHandler<ImageSource> UpdatedFotoPlacas;

        private bool isBusy;

        private bool showCondoImageLogo;

        /// <summary>
        /// A new Image is assigned on each refresh that finds logo text. This property raises no
        /// PropertyChanged, so the view only learns of a new value through UpdatedFraccImage.
        /// </summary>
        public Image imgFraccSeleccionado
        {
            get; set;
        }

        /// <summary>
        /// Photo visibility flags, set by CargarFotoParticular. Each panel flag depends on its
        /// per-photo flags: the vehicle panel shows when at least one of its two photos loaded, and
        /// the pedestrian panel follows its single photo.
        /// </summary>
        private bool boolPeatonalFotoId;
        private bool boolVehicularFotoId;
        private bool boolFotoPlacas;
        private bool boolShowPanelFotosVehiculo;
        private bool boolShowPanelFotosPeatonal;
        private bool boolIsVehiculo;
        private bool boolIsPeatonal;

        /// <summary>
        /// The separator flags are computed in ExecuteRefresh from marca and color. The tarjeton
        /// and cajon flags are true only when the matching text is non-empty.
        /// </summary>
        private bool blnMostrarDivisionPlaca;
        private bool blnMostrarDivisionMarca;
        private bool blnShowNumTarjeton;
        private bool blnShowNumCajon;


        /// <summary>
        /// Taken from the loaded fraccionamiento but, unlike the other fields, not exposed through
        /// a property, so no change notification is ever raised for it.
        /// </summary>
        private string ClaveFraccionamiento;
        private string fechaHoraRegistro;
        private string nombreFraccionamiento;
        private string nombrePropiedad;
        private string tipoVisita;
        private string modoRegistro;
        private string nombreVisitante;
        private string datosAdicionales;
        private string nombreGuardia;
        private string placaVehiculo;
        private string marcaVehiculo;
        private string colorVehiculo;
        private string numTarjeton;
        private string numCajon;
        private string codTipoVisitante;
        private Color colorChipVisita;
        private Color colorChipServicio;
        private Color colorChipProveedor;
        private Color colorLetraTipoVistante;
        private Color colorBackgroundLista;
        /// <summary>
        /// Theme colors cached by the constructor, so ExecuteRefresh can switch
        /// ColorBackgroundLista to gray without another resource lookup.
        /// </summary>
        private Color colorBackgroundBlanco;
        private Color colorBackgroundGris;
        private Color colorLetraTipoModoAcceso;
        /// <summary>
        /// ImgModoAcceso is pointed at imageEntrada or imageSalida on each refresh. Both icons are
        /// built once in the constructor, so the same two instances are reused every time.
        /// </summary>
        private FontImageSource imgModoAcceso;
        private FontImageSource imageEntrada;
        private FontImageSource imageSalida;

        private System.Windows.Input.ICommand getPageDataCommand;
        /// <summary>
        /// The command is created on first read and cached in the backing field, so every binding
        /// gets the same instance. Executing it runs ExecuteRefresh.
        /// </summary>
        public virtual System.Windows.Input.ICommand GetPageDataCommand => getPageDataCommand ?? (getPageDataCommand = new Xamarin.Forms.Command(async () => await ExecuteRefresh()));

        private System.Windows.Input.ICommand fotoCommand;
        /// <summary>
        /// Created lazily in the same way as GetPageDataCommand. The command parameter is the photo
        /// type string, which is passed unchanged to FotoCapturada.
        /// </summary>
        public System.Windows.Input.ICommand FotoCommand => fotoCommand ?? (fotoCommand = new Xamarin.Forms.Command<string>(async (string x) =>
        {
            await FotoCapturada(x);
        }));

        async Task FotoCapturada(string tipoFoto)
        {
            // Relative Shell navigation that passes the type as the tipoImagen query value. For
            // example, a parameter "PLACAS" yields RevisarFotoBitacora?tipoImagen=PLACAS. The
            // value is inserted without escaping, so it must not contain characters such as & or
            // =.
            await Shell.Current.GoToAsync($"RevisarFotoBitacora?tipoImagen={tipoFoto}");
        }

        /// <summary>
        /// Every bindable property below follows the same pattern. The setter returns early when
        /// the new value equals the stored one, so repeated refreshes with unchanged data raise no
        /// PropertyChanged. For strings, == compares content, not reference.
        /// </summary>
        public Color ColorLetraTipoVistante
        {
            get => colorLetraTipoVistante;
            set
            {
                if (colorLetraTipoVistante == value)
                {
                    return;
                }
                colorLetraTipoVistante = value;
                OnPropertyChanged();
            }
        }

        public Color ColorChipProveedor
        {
            get => colorChipProveedor;
            set
            {
                if (colorChipProveedor == value)
                {
                    return;
                }
                colorChipProveedor = value;
                OnPropertyChanged();
            }
        }

        public Color ColorChipServicio
        {
            get => colorChipServicio;
            set
            {
                if (colorChipServicio == value)
                {
                    return;
                }
                colorChipServicio = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Assigned once in the constructor. ExecuteRefresh reads this color and the other two chip
        /// colors to choose ColorLetraTipoVistante.
        /// </summary>
        public Color ColorChipVisita
        {
            get => colorChipVisita;
            set
            {
                if (colorChipVisita == value)
                {
                    return;
                }
                colorChipVisita = value;
                OnPropertyChanged();
            }
        }

        public FontImageSource ImgModoAcceso
        {
            get => imgModoAcceso;
            set
            {
                if (imgModoAcceso == value)
                {
                    return;
                }
                imgModoAcceso = value;
                OnPropertyChanged();
            }
        }

        public Color ColorLetraTipoModoAcceso
        {
            get => colorLetraTipoModoAcceso;
            set
            {
                if (colorLetraTipoModoAcceso == value)
                {
                    return;
                }
                colorLetraTipoModoAcceso = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Built in ExecuteRefresh by joining date, time and time zone with spaces.
        /// </summary>
        public string FechaHoraRegistro
        {
            get => fechaHoraRegistro;
            set
            {
                if (fechaHoraRegistro == value)
                {
                    return;
                }
                fechaHoraRegistro = value;
                OnPropertyChanged();
            }
        }

        public string NombreFraccionamiento
        {
            get => nombreFraccionamiento;
            set
            {
                if (nombreFraccionamiento == value)
                {
                    return;
                }
                nombreFraccionamiento = value;
                OnPropertyChanged();
            }
        }

        public string NombrePropiedad
        {
            get => nombrePropiedad;
            set
            {
                if (nombrePropiedad == value)
                {
                    return;
                }
                nombrePropiedad = value;
                OnPropertyChanged();
            }
        }

        public string TipoVisita
        {
            get => tipoVisita;
            set
            {
                if (tipoVisita == value)
                {
                    return;
                }
                tipoVisita = value;
                OnPropertyChanged();
            }
        }

        public string ModoRegistro
        {
            get => modoRegistro;
            set {
                if (modoRegistro == value)
                {
                    return;
                }
                modoRegistro = value;
                OnPropertyChanged();
            }
        }

        public string NombreVisitante
        {
            get => nombreVisitante;
            set {
                if (nombreVisitante == value)
                {
                    return;
                }
                nombreVisitante = value;
                OnPropertyChanged();
            }
        }

        public string DatosAdicionales
        {
            get => datosAdicionales;
            set {
                if (datosAdicionales == value)
                {
                    return;
                }
                datosAdicionales = value;
                OnPropertyChanged();
            }
        }

        public string NombreGuardia
        {
            get => nombreGuardia;
            set {
                if (nombreGuardia == value) {
                    return;
                }
                nombreGuardia = value;
                OnPropertyChanged();
            }
        }

        public string PlacaVehiculo
        {
            get => placaVehiculo;
            set {
                if (placaVehiculo == value)
                {
                    return;
                }
                placaVehiculo = value;
                OnPropertyChanged();
            }
        }
        
        public string MarcaVehiculo
        {
            get => marcaVehiculo;
            set {
                if (marcaVehiculo == value) {
                    return;
                }
                marcaVehiculo = value;
                OnPropertyChanged();
            }
        }

        public string ColorVehiculo
        {
            get => colorVehiculo;
            set {
                if (colorVehiculo == value) {
                    return;
                }
                colorVehiculo = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// White after construction, and gray from the start of every refresh.
        /// </summary>
        public Color ColorBackgroundLista
        {
            get => colorBackgroundLista;
            set
            {
                if (colorBackgroundLista == value)
                {
                    return;
                }
                colorBackgroundLista = value;
                OnPropertyChanged();
            }
        }


        public string NumTarjeton
        {
            get => numTarjeton;
            set {
                if (numTarjeton == value) {
                    return;
                }
                numTarjeton = value;
                OnPropertyChanged();
            }
        }
        
        public string CodTipoVisitante
        {
            get => codTipoVisitante;
            set {
                if (codTipoVisitante == value) {
                    return;
                }
                codTipoVisitante = value;
                OnPropertyChanged();
            }
        }

        public string NumCajon
        {
            get => numCajon;
            set {
                if (numCajon == value) {
                    return;
                }
                numCajon = value;
                OnPropertyChanged();
            }
        }

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy == value)
                    return;

                isBusy = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts true in the constructor, so the logo area is visible before data arrives. A
        /// refresh turns it off when the fraccionamiento has no logo text.
        /// </summary>
        public bool ShowCondoImageLogo
        {
            get => showCondoImageLogo;
            set
            {
                if (showCondoImageLogo == value)
                    return;

                showCondoImageLogo = value;
                OnPropertyChanged();
            }
        }

        public bool BlnShowNumTarjeton
        {
            get => blnShowNumTarjeton;
            set
            {
                if (blnShowNumTarjeton == value)
                    return;

                blnShowNumTarjeton = value;
                OnPropertyChanged();
            }
        }

        public bool BlnShowNumCajon
        {
            get => blnShowNumCajon;
            set
            {
                if (blnShowNumCajon == value)
                    return;

                blnShowNumCajon = value;
                OnPropertyChanged();
            }
        }

        public bool BlnMostrarDivisionPlaca
        {
            get => blnMostrarDivisionPlaca;
            set
            {
                if (blnMostrarDivisionPlaca == value)
                    return;

                blnMostrarDivisionPlaca = value;
                OnPropertyChanged();
            }
        }

        public bool BlnMostrarDivisionMarca
        {
            get => blnMostrarDivisionMarca;
            set
            {
                if (blnMostrarDivisionMarca == value)
                    return;

                blnMostrarDivisionMarca = value;
                OnPropertyChanged();
            }
        }

        public bool BoolShowPanelFotosVehiculo
        {
            get => boolShowPanelFotosVehiculo;
            set
            {
                if (boolShowPanelFotosVehiculo == value)
                    return;

                boolShowPanelFotosVehiculo = value;
                OnPropertyChanged();
            }
        }

        public bool BoolShowPanelFotosPeatonal
        {
            get => boolShowPanelFotosPeatonal;
            set 
            {
                if (boolShowPanelFotosPeatonal == value)
                    return;

                boolShowPanelFotosPeatonal = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// BoolIsVehiculo and BoolIsPeatonal are set as a pair from TipoAccesoVisitante. An
        /// unrecognized or empty value leaves both as they were before the refresh.
        /// </summary>
        public bool BoolIsVehiculo
        {
            get => boolIsVehiculo;
            set
            {
                if (boolIsVehiculo == value)
                    return;

                boolIsVehiculo = value;
                OnPropertyChanged();
            }
        }

        public bool BoolIsPeatonal
        {
            get => boolIsPeatonal;
            set
            {
                if (boolIsPeatonal == value)
                    return;

                boolIsPeatonal = value;
                OnPropertyChanged();
            }
        }

        public bool BoolFotoPlacas
        {
            get => boolFotoPlacas;
            set {
                if (boolFotoPlacas == value)
                    return;

                boolFotoPlacas = value;
                OnPropertyChanged();
            }
        }

        public bool BoolVehicularFotoId
        {
            get => boolVehicularFotoId;
            set {
                if (boolVehicularFotoId == value)
                    return;

                boolVehicularFotoId = value;
                OnPropertyChanged();
            }
        }

        public bool BoolPeatonalFotoId
        {
            get => boolPeatonalFotoId;
            set {
                if (boolPeatonalFotoId == value)
                    return;

                boolPeatonalFotoId = value;
                OnPropertyChanged();
            }
        }


        async Task ExecuteRefresh() {
            // Clearing every photo flag first keeps a repeated refresh from showing thumbnails of
            // an earlier load. CargarFotoParticular sets them again only for files it reads
            // successfully.
            BoolShowPanelFotosVehiculo = false;
            BoolShowPanelFotosPeatonal = false;
            BoolFotoPlacas = false;
            BoolPeatonalFotoId = false;
            BoolVehicularFotoId = false;

            this.ColorBackgroundLista = this.colorBackgroundGris;

            // The first list of the pair holds the fraccionamiento. The second list, of
            // properties, is not read by this method.
            Tuplos<List<FraccionamientosTableDB>, List<PropiedadesTableDB>> objResult = await ObtenerPropiedadesCondominio();

            // Every failure below follows the same shape: show a message, pop one page with "..",
            // and stop filling the page.
            if (objResult == null)
            {
                await MostrarMensajeError("No se puede cargar la lista de propiedades del fraccionamiento.");
                await Shell.Current.GoToAsync("..");
                return;
            }

            List<FraccionamientosTableDB> listFrac = objResult.InternalObject1;

            // Exactly one fraccionamiento is required. Both an empty list and a list of two or
            // more count as a load failure.
            if (listFrac == null || listFrac.Count != 1)
            {
                await MostrarMensajeError("No se puede cargar la lista de propiedades del fraccionamiento.");
                await Shell.Current.GoToAsync("..");
                return;
            }

            FraccionamientosTableDB fraccionamientosTableDB = listFrac.FirstOrDefault();

            if (fraccionamientosTableDB == null) {
                await MostrarMensajeError("No se pudo cargar la lista de propiedades del fraccionamiento.");
                await Shell.Current.GoToAsync("..");
                return;
            }

            this.NombreFraccionamiento = fraccionamientosTableDB.NombreFraccionamiento;
            this.ClaveFraccionamiento = fraccionamientosTableDB.ClaveFraccionamiento;

            if (!String.IsNullOrEmpty(fraccionamientosTableDB.Logo))
            {
                // The logo is stored as Base64 text. Convert.FromBase64String throws
                // FormatException for text that is not valid Base64.
                byte[] imagenMini = Convert.FromBase64String(fraccionamientosTableDB.Logo);

                imgFraccSeleccionado = new Xamarin.Forms.Image();
                // The factory lambda returns a new MemoryStream over the same decoded bytes on
                // every call, so the image source can be opened more than once.
                imgFraccSeleccionado.Source = Xamarin.Forms.ImageSource.FromStream(() => new MemoryStream(imagenMini));
                // Raised only after imgFraccSeleccionado is assigned, because the event arguments
                // are null and the handler must read the property.
                UpdatedFraccImage?.Invoke(this, null);

                ShowCondoImageLogo = true;
            }
            else
            {
                ShowCondoImageLogo = false;
            }

            if (RegistroBitacora != null)
            {
                // This only checks that the record has a photo code. The files then loaded have
                // fixed names in the app data directory and are not derived from that code.
                // CargarFotos runs synchronously, before the text fields below are filled.
                if (!String.IsNullOrEmpty(RegistroBitacora.CodigoFotografias))
                {
                    this.CargarFotos();
                }
                else
                {
                    BoolShowPanelFotosVehiculo = false;
                    BoolShowPanelFotosPeatonal = false;
                    BoolFotoPlacas = false;
                    BoolPeatonalFotoId = false;
                    BoolVehicularFotoId = false;
                }

                // Pieces are joined with single spaces. For FechaAcceso "F", HoraAcceso "H" and
                // UsoHorario "Z" the result is "F H Z". A null piece becomes empty text, leaving a
                // doubled space.
                FechaHoraRegistro = RegistroBitacora.FechaAcceso + " " + RegistroBitacora.HoraAcceso + " " + RegistroBitacora.UsoHorario;
                // Missing text shows as "N/D", except DatosAdicionales, which falls back to "N/A".
                // ModoRegistro and the vehicle, tarjeton and cajon fields get no fallback and may
                // stay null.
                NombrePropiedad = RegistroBitacora.Propiedades ?? "N/D";
                TipoVisita = RegistroBitacora.TipoVisitante ?? "N/D";
                ModoRegistro = RegistroBitacora.ModoRegistro;
                NombreVisitante = RegistroBitacora.NombreVisita ?? "N/D";
                DatosAdicionales = RegistroBitacora.DetallesAdicionales ?? "N/A";
                NombreGuardia = RegistroBitacora.NombreGuardia ?? "N/D";

                PlacaVehiculo = RegistroBitacora.Placa;
                MarcaVehiculo = RegistroBitacora.Marca;
                ColorVehiculo = RegistroBitacora.Color;

                NumTarjeton = RegistroBitacora.NumTarjeton;
                NumCajon = RegistroBitacora.NumCajon;
                CodTipoVisitante = RegistroBitacora.CodTipoVisitante;

                // Both null and empty text hide the row.
                if (String.IsNullOrEmpty(NumTarjeton))
                {
                    BlnShowNumTarjeton = false;
                }
                else
                {
                    BlnShowNumTarjeton = true;
                }

                if (String.IsNullOrEmpty(NumCajon))
                {
                    BlnShowNumCajon = false;
                }
                else
                {
                    BlnShowNumCajon = true;
                }

                // The plate separator shows when either marca or color is present, and the marca
                // separator shows only when both are. For example, with marca set and color empty,
                // BlnMostrarDivisionPlaca is true and BlnMostrarDivisionMarca is false.
                if (!String.IsNullOrEmpty(MarcaVehiculo) || !String.IsNullOrEmpty(ColorVehiculo))
                {
                    BlnMostrarDivisionPlaca = true;
                }
                else
                {
                    BlnMostrarDivisionPlaca = false;
                }

                if (!String.IsNullOrEmpty(MarcaVehiculo) && !String.IsNullOrEmpty(ColorVehiculo))
                {
                    BlnMostrarDivisionMarca = true;
                }
                else
                {
                    BlnMostrarDivisionMarca = false;
                }

                // TipoAcceso must be non-null, since CompareTo is called on it. The comparison is
                // culture-sensitive and case-sensitive, so any value other than "ENTRADA",
                // including "entrada", is shown as an exit.
                if (RegistroBitacora.TipoAcceso.CompareTo("ENTRADA") == 0)
                {
                    ColorLetraTipoModoAcceso = (Color)Application.Current.Resources["FontColorEntrada"]; 
                    ImgModoAcceso = imageEntrada;
                }
                else
                {
                    ColorLetraTipoModoAcceso = (Color)Application.Current.Resources["FontColorSalida"];
                    ImgModoAcceso = imageSalida;
                }

                // A null or unrecognized code falls to default, which uses the theme text color.
                // This relies on the chip colors the constructor already set.
                switch (RegistroBitacora.CodTipoVisitante)
                {
                    case "VISITA":
                        ColorLetraTipoVistante = this.ColorChipVisita;
                        break;
                    case "PROVEEDOR":
                        ColorLetraTipoVistante = this.ColorChipProveedor;
                        break;
                    case "SERVICIO_DOMESTICO":
                        ColorLetraTipoVistante = this.ColorChipServicio;
                        break;
                    default:
                        ColorLetraTipoVistante = (Color)Application.Current.Resources["LightThemeTextColor"];
                        break;

                }

                // As with TipoAcceso, the match is exact and case-sensitive, so "vehiculo" in
                // lower case reaches the invalid branch.
                if (!String.IsNullOrEmpty(RegistroBitacora.TipoAccesoVisitante))
                {
                    if (RegistroBitacora.TipoAccesoVisitante.CompareTo("VEHICULO") == 0)
                    {
                        BoolIsPeatonal = false;
                        BoolIsVehiculo = true;
                    }
                    else if (RegistroBitacora.TipoAccesoVisitante.CompareTo("PEATONAL") == 0)
                    {
                        BoolIsVehiculo = false;
                        BoolIsPeatonal = true;
                    }
                    else
                    {
                        // These error branches are the last statements of the method, so leaving
                        // the page here skips no further work. The text fields assigned above stay
                        // filled.
                        await MostrarMensajeError("El tipo de acceso del registro no es válido.\nFavor de intentar nuevamente.");
                        await Shell.Current.GoToAsync("..");
                    }
                }
                else
                {
                    await MostrarMensajeError("El tipo de acceso del registro está vacío.\nFavor de intentar nuevamente.");
                    await Shell.Current.GoToAsync("..");
                }
            }
            else
            {
                // Reached when no record was supplied. In that case the text and flag properties
                // keep their previous values.
                await MostrarMensajeError("No se pudo cargar la información del registro seleccionado.\nFavor de intentar nuevamente.");
                await Shell.Current.GoToAsync("..");
            }
        }

        /// <summary>
        /// The two vehicle photos are checked before the pedestrian one. After a missing plates
        /// photo, the vehicle panel stays visible if the ID photo loaded first. For example, ID
        /// present and plates absent gives BoolVehicularFotoId true and BoolFotoPlacas false, so
        /// BoolShowPanelFotosVehiculo remains true.
        /// </summary>
        private void CargarFotos()
        {
            CargarFotoParticular("FOTOIDVEHICULO1.jpg");
            CargarFotoParticular("FOTOPLACAS1.jpg");
            CargarFotoParticular("FOTOIDPEATONAL1.jpg");
        }


        /// <summary>
        /// Loads one photo by file name from the app data directory and updates its flags. A name
        /// outside the three known ones still gets read and resized, but it changes no flag and
        /// raises no event.
        /// </summary>
        private void CargarFotoParticular(string nombreFoto)
        {
            
            string nombreImagen = System.IO.Path.Combine(FileSystem.AppDataDirectory, nombreFoto);
            try
            {      
                ImageSource imgParticular = null;
                ImageResizerFunctions imgResizer = new ImageResizerFunctions();

                if (System.IO.File.Exists(nombreImagen))
                {
                    // The whole file is copied through the reader's BaseStream into memory. The
                    // text reader itself is never used to decode characters.
                    using (StreamReader sr = new StreamReader(nombreImagen))
                    {
                        byte[] imagenArray = null;

                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            sr.BaseStream.CopyTo(memoryStream);
                            imagenArray = memoryStream.ToArray();
                        }

                        // The bytes are shrunk to a 90 by 90 thumbnail before display. If
                        // ResizeImage throws, control goes to the catch block below.
                        byte[] smallImageArray = imgResizer.ResizeImage(imagenArray, 90, 90);
                        imgParticular = Xamarin.Forms.ImageSource.FromStream(() => new MemoryStream(smallImageArray));

                    }

                    // Marks the photo present, shows its panel and hands the thumbnail to the view
                    // through the matching event.
                    switch (nombreFoto)
                    {
                        case "FOTOIDVEHICULO1.jpg":
                            BoolVehicularFotoId = true;
                            BoolShowPanelFotosVehiculo = true;

                            UpdatedFotoIDVehiculo?.Invoke(this, imgParticular);
                            break;
                        case "FOTOPLACAS1.jpg":
                            BoolFotoPlacas = true;
                            BoolShowPanelFotosVehiculo = true;

                            UpdatedFotoPlacas?.Invoke(this, imgParticular);
                            break;
                        case "FOTOIDPEATONAL1.jpg":
                            BoolPeatonalFotoId = true;
                            BoolShowPanelFotosPeatonal = true;

                            UpdatedFotoIDPeatonal?.Invoke(this, imgParticular);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // A missing file clears only its own flag. The pedestrian panel is hidden
                    // directly, while the vehicle panel depends on both vehicle flags, checked
                    // next.
                    switch (nombreFoto)
                    {
                        case "FOTOIDVEHICULO1.jpg":
                            BoolVehicularFotoId = false;
                            break;
                        case "FOTOPLACAS1.jpg":
                            BoolFotoPlacas = false;
                            break;
                        case "FOTOIDPEATONAL1.jpg":
                            BoolPeatonalFotoId = false;
                            BoolShowPanelFotosPeatonal = false;
                            break;
                        default:
                            break;
                    }

                    // Both vehicle flags must be false to hide the panel, so one missing vehicle
                    // photo alone does not hide it.
                    if (!BoolVehicularFotoId && !BoolFotoPlacas)
                    {
                        BoolShowPanelFotosVehiculo = false;
                    }
                }
            }
            catch (System.Exception)
            {
                // A file that could not be read or resized is deleted, so the next load treats it
                // as missing. A failed delete is swallowed so the flag reset below still happens.
                try
                {
                    System.IO.File.Delete(nombreImagen);
                }
                catch (System.Exception) { }

                // Clears the same flags as the missing-file branch, but without the combined check
                // that hides the vehicle panel.
                switch (nombreFoto)
                {
                    case "FOTOIDVEHICULO1.jpg":
                        BoolVehicularFotoId = false;
                        break;
                    case "FOTOPLACAS1.jpg":
                        BoolFotoPlacas = false;
                        break;
                    case "FOTOIDPEATONAL1.jpg":
                        BoolPeatonalFotoId = false;
                        BoolShowPanelFotosPeatonal = false;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Prepares defaults and reusable visuals. The resource lookups cast to Color, so the keys
        /// CommonTextColor, BackgroundColor and LightThemeLightGrayColor must exist and hold colors
        /// when this runs.
        /// </summary>
        public DetalleRegistroBitacoraViewModel()
        {
            IsBusy = false;
            ShowCondoImageLogo = true;

            NombreFraccionamiento = String.Empty;
            ClaveFraccionamiento = String.Empty;


            // The entry and exit icons are built once at size 10, with the CommonTextColor
            // resource. ExecuteRefresh only switches ImgModoAcceso between these two instances.
            imageEntrada = new FontImageSource
            {
                Glyph = "\uF090",
                FontFamily = "fa-solid-900.ttf#",
                Size = 10,
                Color = (Color)Application.Current.Resources["CommonTextColor"]
            };

            imageSalida = new FontImageSource
            {
                Glyph = "\uF08B",
                FontFamily = "fa-solid-900.ttf#",
                Size = 10,
                Color = (Color)Application.Current.Resources["CommonTextColor"]
            };

            // Fixed chip colors for the visitor types. ExecuteRefresh copies one of them into
            // ColorLetraTipoVistante according to CodTipoVisitante.
            ColorChipVisita = Color.FromHex("#00ADB9");
            ColorChipProveedor = Color.FromHex("#985E4B");
            ColorChipServicio = Color.FromHex("#006E60");
            colorBackgroundBlanco = (Color)Application.Current.Resources["BackgroundColor"];
            colorBackgroundGris = (Color)Application.Current.Resources["LightThemeLightGrayColor"];

            // The list background starts white. The first refresh replaces it with the gray color.
            ColorBackgroundLista = colorBackgroundBlanco;


        }


        /// <summary>
        /// Awaits the view's MostrarMensaje callback, so the navigation that follows each call
        /// waits until the message task finishes.
        /// </summary>
        private async Task MostrarMensajeError(string mensaje)
        { 
            await MostrarMensaje(mensaje);
        }

    }
}
