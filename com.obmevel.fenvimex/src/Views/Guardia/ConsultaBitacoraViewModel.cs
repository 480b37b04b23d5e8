/*
 * The access log tab's view model: it reads the community and its units, then asks the server for
 * the log one page at a time and turns each record into a list row. The list and the filter pop-up
 * bind to its properties and commands, while the filter in force lives in private fields apart
 * from the pop-up's controls; MostrarFiltro copies it into the controls and ValidarFiltro copies
 * the controls back. Loads of page 1 set IsBusy first and clear it when done, and later pages come
 * from OnItemAppearing. Opening a row writes its photos to files before navigating to the detail
 * page, and failed calls go through RevisarRespuesta.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using com.obmevel.fenvimex.Common;
using com.obmevel.fenvimex.Containers;
using com.obmevel.fenvimex.Models;
using com.obmevel.fenvimex.Views.Guardia.QR;
using com.obmevel.SharedElementsNetCore.Containers;
using com.obmevel.SharedElementsNetCore.Global;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace com.obmevel.fenvimex.Views.Guardia
{
    /// <summary>
    /// View model for the access log tab. The log comes from the server one page at a time,
    /// newest first, narrowed by the filter the pop-up applies (one criterion of TipoFiltroEnum
    /// plus the access direction). RefreshBitacora and RefreshBitacoraTime decide whether an
    /// appearance reloads the first page.
    /// </summary>
    public class ConsultaBitacoraViewModel : ItemViewModelParent
    {
        /// <summary>
        /// Minutes the loaded log stays current before an appearance of the page reloads it.
        /// </summary>
        private const int MinutosVigenciaBitacora = 5;

        /// <summary>
        /// Supplied by the page; every error message is awaited through it, so it must be set
        /// before the first load.
        /// </summary>
        public Func<string, Task> MostrarMensaje;
        /// <summary>
        /// ClosePopUp and ShowPopUp are raised for the page to close or open the filter pop-up;
        /// this class never touches the pop-up itself.
        /// </summary>
        public EventHandler ClosePopUp;
        public EventHandler ShowPopUp;

        /// <summary>
        /// Each command is created on its first read and kept in its field, so every binding gets
        /// the same instance.
        /// </summary>
        private ICommand getPageDataCommand;
        private ICommand refreshCommand;
        private ICommand itemAppearingCommand;
        private ICommand mostrarDetalleRegistroCommand;
        private ICommand registroSeleccionadoCommand;
        private ICommand abrirFiltroCommand;
        private ICommand removeFilterCommand;
        private ICommand aplicarFiltroCommand;
        private ICommand cancelarPopupCommand;
        private ICommand filterValidationCommand;

        /// <summary>
        /// Replaced as a whole for page 1, so bindings receive the new collection through
        /// PropertyChanged, and appended to for later pages.
        /// </summary>
        private ObservableCollection<RegistrosBitacoraContainer> listaBitacora = new ObservableCollection<RegistrosBitacoraContainer>();
        /// <summary>
        /// Rebuilt on each appearance from the community's units; PickerCasaSelectedIndex is an
        /// index into this list.
        /// </summary>
        private List<Propiedad> listaPropiedadesDisponibles = new List<Propiedad>();
        private bool isBusy;
        private bool mostrarListaBitacora;
        private bool mostrarNoHayResultados;
        private bool mostrarNoHayInternet;
        private bool blnShowFilterBar;
        private bool blnRemoveFilterBtn;
        private string mensajeListaVacia;
        private Color colorFiltroActivo;
        /// <summary>
        /// The three direction flags and the four criterion flags mirror the pop-up's choices;
        /// MostrarFiltro sets exactly one flag of each group.
        /// </summary>
        private Color colorBackgroundLista;
        private bool blnAccesoTodos;
        private bool blnAccesoEntrada;
        private bool blnAccesoSalida;
        private bool boolFiltraNinguno;
        private bool boolFiltraPlaca;
        private bool boolFiltraTarjeton;
        private bool boolFiltraCasa;
        private bool enableEntryPlaca;
        private bool enableEntryTarjeton;
        private bool enablePickerCasa;
        private Color colorTextOpcionNinguno;
        private Color colorTextOpcionPlaca;
        private Color colorTextOpcionTarjeton;
        private Color colorTextOpcionCasa;
        private string strPlacas;
        private string strNumTarjeton;
        /// <summary>
        /// -1 means no unit is chosen; ValidarFiltro then treats the criterion as having no value,
        /// whatever StrClaveProp holds.
        /// </summary>
        private int pickerCasaSelectedIndex = -1;

        /// <summary>
        /// The filter the shown list was loaded with; the pop-up's controls only become this
        /// filter when it closes through Filtrar and passes FilterValidationCommand.
        /// </summary>
        private TipoFiltroEnum tipoFiltro = TipoFiltroEnum.NINGUNO;
        /// <summary>
        /// Null while tipoFiltro is NINGUNO; otherwise the plates, card number or IDPropiedad text
        /// sent with every page request.
        /// </summary>
        private string valorFiltro;
        /// <summary>
        /// Empty for both directions, otherwise "ENTRADA" or "SALIDA".
        /// </summary>
        private string tipoAcceso = string.Empty;
        /// <summary>
        /// Taken from the community on each appearance; while it is empty CargarPagina loads
        /// nothing.
        /// </summary>
        private string claveFracc;
        /// <summary>
        /// The last page that brought rows, so the next scroll asks for numPagina + 1.
        /// </summary>
        private int numPagina;
        /// <summary>
        /// Set when a page comes back empty and cleared when page 1 brings rows; while set,
        /// OnItemAppearing asks for no more pages.
        /// </summary>
        private bool sinMasPaginas;
        /// <summary>
        /// True while OnItemAppearing loads a later page, so rows appearing meanwhile do not
        /// request the same page again.
        /// </summary>
        private bool cargandoPagina;
        /// <summary>
        /// True while a row's detail is being prepared, so a second tap is ignored until the first
        /// finishes.
        /// </summary>
        private bool abriendoRegistro;
        /// <summary>
        /// Set by Cancelar, so the closing it causes is let through without validating.
        /// </summary>
        private bool cancelandoFiltro;

        /// <summary>
        /// Built once and shared by every row instead of being created per row.
        /// </summary>
        private readonly FontImageSource imageEntrada;
        private readonly FontImageSource imageSalida;
        private readonly FontImageSource imageVehiculo;
        private readonly FontImageSource imagePeatonal;

        public ConsultaBitacoraViewModel()
        {
            IsBusy = false;
            BlnShowFilterBar = true;
            // Colours come from the application's resources, so these keys must exist when the
            // view model is built.
            ColorBackgroundLista = (Color)Application.Current.Resources["BackgroundColor"];
            ColorFiltroActivo = (Color)Application.Current.Resources["CommonTextColor"];
            MensajeListaVacia = "No hay registros en la bitácora.";
            // Same glyphs and colours as DetalleRegistroBitacoraViewModel, so a row and its
            // detail look alike.
            imageEntrada = new FontImageSource { Glyph = "\uF090", FontFamily = "fa-solid-900.ttf#", Size = 10, Color = (Color)Application.Current.Resources["CommonTextColor"] };
            imageSalida = new FontImageSource { Glyph = "\uF08B", FontFamily = "fa-solid-900.ttf#", Size = 10, Color = (Color)Application.Current.Resources["CommonTextColor"] };
            imageVehiculo = new FontImageSource { Glyph = "\uF1B9", FontFamily = "fa-solid-900.ttf#", Size = 12, Color = (Color)Application.Current.Resources["LightThemeTextColor3"] };
            imagePeatonal = new FontImageSource { Glyph = "\uF554", FontFamily = "fa-solid-900.ttf#", Size = 12, Color = (Color)Application.Current.Resources["LightThemeTextColor3"] };
            // Starts the pop-up's controls at no criterion and both directions, matching the
            // initial tipoFiltro and tipoAcceso.
            MostrarFiltro(TipoFiltroEnum.NINGUNO, null, string.Empty);
        }

        #region Commands
        /// <summary>
        /// Refused while the list is loading, so an appearance during a refresh does not start a
        /// second one.
        /// </summary>
        public ICommand GetPageDataCommand => getPageDataCommand ?? (getPageDataCommand = new Command(async () => await ExecuteGetPageData(), () => !IsBusy));
        /// <summary>
        /// The list sets IsBusy through its TwoWay IsRefreshing before running this command, so
        /// the reload must not check IsBusy.
        /// </summary>
        public ICommand RefreshCommand => refreshCommand ?? (refreshCommand = new Command(async () => await CargarPagina(1)));
        /// <summary>
        /// Runs as rows come into view; OnItemAppearing decides whether the next page is due.
        /// </summary>
        public ICommand ItemAppearingCommand => itemAppearingCommand ?? (itemAppearingCommand = new Command(async () => await OnItemAppearing()));
        /// <summary>
        /// The parameter is the row itself.
        /// </summary>
        public ICommand MostrarDetalleRegistroCommand => mostrarDetalleRegistroCommand ?? (mostrarDetalleRegistroCommand = new Command<RegistrosBitacoraContainer>(async (x) => await MostrarDetalleRegistro(x)));
        /// <summary>
        /// The parameter is the row's ID.
        /// </summary>
        public ICommand RegistroSeleccionadoCommand => registroSeleccionadoCommand ?? (registroSeleccionadoCommand = new Command<string>(async (x) => await MostrarDetalleRegistro(ListaBitacora.FirstOrDefault(r => r.ID == x))));
        /// <summary>
        /// Only raises ShowPopUp; the controls already show the filter in force, since applying,
        /// cancelling or removing a filter leaves them that way.
        /// </summary>
        public ICommand AbrirFiltroCommand => abrirFiltroCommand ?? (abrirFiltroCommand = new Command(() => ShowPopUp?.Invoke(this, EventArgs.Empty)));
        /// <summary>
        /// Clears the filter in force and reloads page 1.
        /// </summary>
        public ICommand RemoveFilterCommand => removeFilterCommand ?? (removeFilterCommand = new Command(async () => await QuitarFiltro()));
        /// <summary>
        /// Only closes the pop-up: the closing runs FilterValidationCommand, which keeps it open
        /// on an invalid filter or applies the filter.
        /// </summary>
        public ICommand AplicarFiltroCommand => aplicarFiltroCommand ?? (aplicarFiltroCommand = new Command(() => ClosePopUp?.Invoke(this, EventArgs.Empty)));
        /// <summary>
        /// Restores the controls to the filter in force, then closes the pop-up.
        /// </summary>
        public ICommand CancelarPopupCommand => cancelarPopupCommand ?? (cancelarPopupCommand = new Command(CancelarFiltro));
        /// <summary>
        /// Cancel is set before the first await, while the pop-up is still waiting for the answer.
        /// </summary>
        public ICommand FilterValidationCommand => filterValidationCommand ?? (filterValidationCommand = new Command<CancelEventArgs>(async (e) => await ValidarFiltro(e)));
        #endregion

        #region Properties
        /// <summary>
        /// Each setter goes through Asignar, so PropertyChanged is raised only on a real change.
        /// </summary>
        public ObservableCollection<RegistrosBitacoraContainer> ListaBitacora { get => listaBitacora; set => Asignar(ref listaBitacora, value); }
        public List<Propiedad> ListaPropiedadesDisponibles { get => listaPropiedadesDisponibles; set => Asignar(ref listaPropiedadesDisponibles, value); }
        public bool IsBusy { get => isBusy; set => Asignar(ref isBusy, value); }
        public bool MostrarListaBitacora { get => mostrarListaBitacora; set => Asignar(ref mostrarListaBitacora, value); }
        public bool MostrarNoHayResultados { get => mostrarNoHayResultados; set => Asignar(ref mostrarNoHayResultados, value); }
        public bool MostrarNoHayInternet { get => mostrarNoHayInternet; set => Asignar(ref mostrarNoHayInternet, value); }
        public bool BlnShowFilterBar { get => blnShowFilterBar; set => Asignar(ref blnShowFilterBar, value); }
        public bool BlnRemoveFilterBtn { get => blnRemoveFilterBtn; set => Asignar(ref blnRemoveFilterBtn, value); }
        public string MensajeListaVacia { get => mensajeListaVacia; set => Asignar(ref mensajeListaVacia, value); }
        public Color ColorFiltroActivo { get => colorFiltroActivo; set => Asignar(ref colorFiltroActivo, value); }
        public Color ColorBackgroundLista { get => colorBackgroundLista; set => Asignar(ref colorBackgroundLista, value); }
        public bool BlnAccesoTodos { get => blnAccesoTodos; set => Asignar(ref blnAccesoTodos, value); }
        public bool BlnAccesoEntrada { get => blnAccesoEntrada; set => Asignar(ref blnAccesoEntrada, value); }
        public bool BlnAccesoSalida { get => blnAccesoSalida; set => Asignar(ref blnAccesoSalida, value); }
        public bool BoolFiltraNinguno { get => boolFiltraNinguno; set => Asignar(ref boolFiltraNinguno, value); }
        public bool BoolFiltraPlaca { get => boolFiltraPlaca; set => Asignar(ref boolFiltraPlaca, value); }
        public bool BoolFiltraTarjeton { get => boolFiltraTarjeton; set => Asignar(ref boolFiltraTarjeton, value); }
        public bool BoolFiltraCasa { get => boolFiltraCasa; set => Asignar(ref boolFiltraCasa, value); }
        public bool EnableEntryPlaca { get => enableEntryPlaca; set => Asignar(ref enableEntryPlaca, value); }
        public bool EnableEntryTarjeton { get => enableEntryTarjeton; set => Asignar(ref enableEntryTarjeton, value); }
        public bool EnablePickerCasa { get => enablePickerCasa; set => Asignar(ref enablePickerCasa, value); }
        public Color ColorTextOpcionNinguno { get => colorTextOpcionNinguno; set => Asignar(ref colorTextOpcionNinguno, value); }
        public Color ColorTextOpcionPlaca { get => colorTextOpcionPlaca; set => Asignar(ref colorTextOpcionPlaca, value); }
        public Color ColorTextOpcionTarjeton { get => colorTextOpcionTarjeton; set => Asignar(ref colorTextOpcionTarjeton, value); }
        public Color ColorTextOpcionCasa { get => colorTextOpcionCasa; set => Asignar(ref colorTextOpcionCasa, value); }
        /// <summary>
        /// Read from the resources on every get; MostrarFiltro uses them to colour the criterion
        /// options.
        /// </summary>
        public Color ColorActiveTextChoice => (Color)Application.Current.Resources["LightThemeTextColor"];
        public Color ColorDeactiveTextChoice => (Color)Application.Current.Resources["FontColorLabelsLightGray"];
        public string StrPlacas { get => strPlacas; set => Asignar(ref strPlacas, value); }
        public string StrNumTarjeton { get => strNumTarjeton; set => Asignar(ref strNumTarjeton, value); }
        public int PickerCasaSelectedIndex { get => pickerCasaSelectedIndex; set => Asignar(ref pickerCasaSelectedIndex, value); }
        /// <summary>
        /// IDPropiedad of the unit chosen in the picker, as text; the page sets it.
        /// </summary>
        public string StrClaveProp { get; set; }

        /// <summary>
        /// Stores the value and raises PropertyChanged with the calling property's name only when
        /// the default equality comparer finds a difference; setting IsBusy to true twice raises
        /// one notification, while a new collection with the same rows always raises one.
        /// </summary>
        private void Asignar<T>(ref T campo, T valor, [CallerMemberName] string propertyName = "")
        {
            if (!EqualityComparer<T>.Default.Equals(campo, valor))
            {
                campo = valor;
                OnPropertyChanged(propertyName);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Loads the units for the filter picker, then reloads the first page only when a refresh
        /// was asked for (RefreshBitacora), the loaded page is older than its due time, or nothing
        /// is loaded yet; returning from a record's detail otherwise keeps the list as it was.
        /// </summary>
        private async Task ExecuteGetPageData()
        {
            // The answer must carry exactly one community in InternalObject1; none or several
            // shows an error and no log is loaded.
            var objResult = await ObtenerPropiedadesCondominio();
            if (objResult.InternalObject1 == null || objResult.InternalObject1.Count != 1)
            {
                await MostrarMensajeError("No se puede cargar la lista de propiedades del fraccionamiento.");
                return;
            }
            // Kept so that every page request and refresh of this appearance sends the community's
            // key.
            claveFracc = objResult.InternalObject1.First().ClaveFraccionamiento;
            // A null unit list gives an empty picker instead of failing; each unit's IDPropiedad
            // becomes the Codigo that MostrarFiltro later matches.
            ListaPropiedadesDisponibles = (objResult.InternalObject2 ?? new List<Containers.DB.PropiedadesTableDB>())
                .Select(p => new Propiedad() { Codigo = p.IDPropiedad, Nombre = p.NombrePropiedad, Estatus = p.EstatusMorosidad }).ToList();

            // RefreshBitacoraTime is a UTC due time: page 1 loaded at 10:00 UTC gives 10:05, so an
            // appearance at 10:06 reloads and one at 10:03 keeps the list unless RefreshBitacora
            // is set. IsBusy is raised first because CargarPagina(1) clears it when done.
            if (RefreshBitacora || RefreshBitacoraTime < DateTime.UtcNow || ListaBitacora.Count == 0)
            {
                IsBusy = true;
                await CargarPagina(1);
            }
        }

        /// <summary>
        /// Page 1 replaces the list and clears IsBusy at the end; any other page is appended.
        /// An empty page ends the paging.
        /// </summary>
        private async Task CargarPagina(int pagina)
        {
            try
            {
                // No community yet means nothing to load; the finally block still clears IsBusy
                // for page 1.
                if (string.IsNullOrEmpty(claveFracc))
                {
                    return;
                }
                // Offline, page 1 switches to the no-internet view, while a later page stops
                // quietly and keeps the rows already shown.
                if (CheckNetwork() != GlobalConstants.OK)
                {
                    if (pagina == 1)
                    {
                        MostrarEstadoLista(sinInternet: true);
                    }
                    return;
                }

                // The table name comes from the app's stored properties and is empty when none is
                // stored; MostrarDetalleRegistro reads it the same way.
                string tabla = string.Empty;
                IDictionary<string, object> properties = Application.Current.Properties;
                if (properties != null && properties.ContainsKey("fenvimextabla"))
                {
                    tabla = (string)properties["fenvimextabla"];
                }

                // Sends the filter in force, not the pop-up's current controls, with the criterion
                // as its integer value; ExecuteFunction turns transport failures into result
                // codes.
                var resp = await ExecuteFunction(businessLogic.ObtenerRegistrosBitacora, tabla, claveFracc, pagina, (int)tipoFiltro, valorFiltro, tipoAcceso);
                if (resp.Res == GlobalConstants.OK && resp.InternalObject?.ListaObjetos?.Count > 0)
                {
                    // Select is lazy: the rows are built once, while the new collection or the
                    // loop below enumerates them.
                    var registros = resp.InternalObject.ListaObjetos.Select(ARegistroBitacora);
                    if (pagina == 1)
                    {
                        // A page 1 with rows marks the list current for MinutosVigenciaBitacora
                        // minutes and reopens paging.
                        ListaBitacora = new ObservableCollection<RegistrosBitacoraContainer>(registros);
                        RefreshBitacora = false;
                        RefreshBitacoraTime = DateTime.UtcNow.AddMinutes(MinutosVigenciaBitacora);
                        sinMasPaginas = false;
                    }
                    else
                    {
                        // Rows are added one by one to the existing collection, so the list keeps
                        // its scroll position instead of being rebuilt.
                        foreach (var registro in registros)
                        {
                            ListaBitacora.Add(registro);
                        }
                    }
                    // Advances only on a page that brought rows, so an empty page is never taken
                    // as the last one loaded.
                    numPagina = pagina;
                    MostrarEstadoLista();
                }
                else if (resp.Res == GlobalConstants.OK || resp.Res == GlobalConstants.NO_DATA_FOUND)
                {
                    // OK without rows, or NO_DATA_FOUND, ends the paging.
                    sinMasPaginas = true;
                    if (pagina == 1)
                    {
                        // For page 1 this means nothing matches: the list is emptied and still
                        // marked current, so the empty message stays until the due time or a
                        // refresh.
                        ListaBitacora = new ObservableCollection<RegistrosBitacoraContainer>();
                        RefreshBitacora = false;
                        RefreshBitacoraTime = DateTime.UtcNow.AddMinutes(MinutosVigenciaBitacora);
                        numPagina = 1;
                        MostrarEstadoLista();
                    }
                }
                else if (resp.Res == GlobalConstants.NO_INTERNET_DETECTED && pagina == 1)
                {
                    // Only a page 1 failure replaces the list with the no-internet view.
                    MostrarEstadoLista(sinInternet: true);
                }
                else
                {
                    // Any other code, or no internet on a later page, shows its message and leaves
                    // the list as it was.
                    await RevisarRespuesta(resp.Res);
                }
            }
            finally
            {
                // Only page 1 loads raise IsBusy, so only they clear it; later pages are guarded
                // by cargandoPagina instead.
                if (pagina == 1)
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Shows exactly one of three states: no internet with the filter bar hidden, the list, or
        /// the no-results message. For example, offline sets MostrarNoHayInternet and clears the
        /// bar, the list and no-results. The empty message says nothing matches while a filter is
        /// active.
        /// </summary>
        private void MostrarEstadoLista(bool sinInternet = false)
        {
            MostrarNoHayInternet = sinInternet;
            BlnShowFilterBar = !sinInternet;
            MostrarListaBitacora = !sinInternet && ListaBitacora.Count > 0;
            MostrarNoHayResultados = !sinInternet && ListaBitacora.Count == 0;
            MensajeListaVacia = BlnRemoveFilterBtn ? "No hay registros que coincidan con el filtro." : "No hay registros en la bitácora.";
        }

        private async Task OnItemAppearing()
        {
            // Paging waits for a page 1 load to finish and needs at least one row, since an empty
            // list has no page to follow.
            if (!sinMasPaginas && !cargandoPagina && !IsBusy && ListaBitacora.Count > 0)
            {
                // Set before the await, as further rows keep appearing while the request runs.
                cargandoPagina = true;
                try
                {
                    await CargarPagina(numPagina + 1);
                }
                finally
                {
                    // Reset even when the load throws, so scrolling can try again.
                    cargandoPagina = false;
                }
            }
        }

        /// <summary>
        /// Maps one server record to a list row (see RegistrosBitacoraContainer).
        /// </summary>
        private RegistrosBitacoraContainer ARegistroBitacora(RespuestaRegistrosBitacora r)
        {
            // Any CategoriaAcceso other than "ENTRADA" gets the exit colour and icon.
            bool entrada = r.CategoriaAcceso == "ENTRADA";
            return new RegistrosBitacoraContainer()
            {
                ID = r.IDRegistro,
                QR = r.QR,
                ClaveFraccionamiento = r.ClaveFracc,
                DetallesAdicionales = r.DetallesAdicionales,
                NombreGuardia = r.NombreGuardia,
                NombreVisita = r.NombreVisitante,
                FechaAcceso = r.FechaLocal,
                HoraAcceso = r.HoraLocal,
                UsoHorario = r.UsoHorarioLocal,
                TipoVisitante = r.StrTipoVisitante,
                CodTipoVisitante = r.CodTipoVisitante,
                TipoAcceso = r.CategoriaAcceso,
                ModoRegistro = r.ModoRegistro,
                TipoAccesoVisitante = r.TipoAccesoVisitante,
                Placa = r.Placas,
                Marca = r.MarcaVehiculo,
                Color = r.ColorVehiculo,
                NumTarjeton = r.NumTarjeton,
                NumCajon = r.NumCajon,
                Propiedades = r.NombreCasa,
                CodigoFotografias = r.CodigoFotografias,
                ColorLetraTipoModoAcceso = (Color)Application.Current.Resources[entrada ? "FontColorEntrada" : "FontColorSalida"],
                ImgModoAcceso = entrada ? imageEntrada : imageSalida,
                ImgTipoAcceso = r.TipoAccesoVisitante == "PEATONAL" ? imagePeatonal : imageVehiculo,
                // Visitor-type colours as the detail's chips.
                ColorLetraTipoVistante = r.CodTipoVisitante == "VISITA" ? Color.FromHex("#00ADB9")
                    : r.CodTipoVisitante == "PROVEEDOR" ? Color.FromHex("#985E4B")
                    : r.CodTipoVisitante == "SERVICIO_DOMESTICO" ? Color.FromHex("#006E60")
                    : (Color)Application.Current.Resources["LightThemeTextColor"],
                BlnMostrarPlaca = !string.IsNullOrEmpty(r.Placas),
                BlnMostrarMarca = !string.IsNullOrEmpty(r.MarcaVehiculo),
                BlnMostrarColor = !string.IsNullOrEmpty(r.ColorVehiculo),
                BlnMostrarTarjeton = !string.IsNullOrEmpty(r.NumTarjeton),
                BlnMostrarCajon = !string.IsNullOrEmpty(r.NumCajon)
            };
        }

        /// <summary>
        /// Hands the row to the detail page through RegistroBitacora and, when the record has a
        /// photos code, first puts its photos in the FOTO*.jpg files the detail reads. The files
        /// of any earlier record are deleted, so the detail never shows another record's photos.
        /// </summary>
        private async Task MostrarDetalleRegistro(RegistrosBitacoraContainer registro)
        {
            // Null comes from RegistroSeleccionadoCommand when no row has that ID.
            if (registro == null || abriendoRegistro)
            {
                return;
            }
            try
            {
                abriendoRegistro = true;
                // Set before the photos are fetched; the detail page reads it after navigation.
                RegistroBitacora = registro;
                // Pairs each file name with the photo of the reply that goes into it.
                var archivos = new Dictionary<string, Func<RespuestaRegistrosBitacora, byte[]>>()
                {
                    { "FOTOIDVEHICULO1.jpg", x => x.ResizedImageArrayCredencialVehiculo },
                    { "FOTOPLACAS1.jpg", x => x.ResizedImageArrayPlacas },
                    { "FOTOIDPEATONAL1.jpg", x => x.ResizedImageArrayCredencialPeatonal }
                };
                foreach (string archivo in archivos.Keys)
                {
                    // Deletes all three files before any fetch, so a record with no photos code or
                    // a failed fetch opens with no files; File.Delete does not throw for a missing
                    // file.
                    File.Delete(Path.Combine(FileSystem.AppDataDirectory, archivo));
                }
                if (!string.IsNullOrEmpty(registro.CodigoFotografias))
                {
                    string tabla = string.Empty;
                    IDictionary<string, object> properties = Application.Current.Properties;
                    if (properties != null && properties.ContainsKey("fenvimextabla"))
                    {
                        tabla = (string)properties["fenvimextabla"];
                    }
                    var resp = await ExecuteFunction(businessLogic.ObtenerFotografiasBitacora, tabla, registro.CodigoFotografias);
                    if (resp.Res == GlobalConstants.OK && resp.InternalObject != null)
                    {
                        foreach (var archivo in archivos)
                        {
                            byte[] foto = archivo.Value(resp.InternalObject);
                            // A null or empty photo leaves its file absent, so the detail gets
                            // only the photos the record has.
                            if (foto != null && foto.Length > 0)
                            {
                                File.WriteAllBytes(Path.Combine(FileSystem.AppDataDirectory, archivo.Key), foto);
                            }
                        }
                    }
                    else if (resp.Res != GlobalConstants.NO_DATA_FOUND)
                    {
                        // The detail still opens without photos, unless the device lost its
                        // authorisation.
                        if (await RevisarRespuesta(resp.Res))
                        {
                            // The shell has already gone to Accesos, so the detail is not opened.
                            return;
                        }
                    }
                }
                // Navigates by the route named after DetalleRegistroBitacora.
                await Shell.Current.GoToAsync(nameof(DetalleRegistroBitacora));
            }
            finally
            {
                // Cleared even when writing a file or navigating throws, so rows stay tappable.
                abriendoRegistro = false;
            }
        }

        /// <summary>
        /// Shows the pop-up's controls for a filter: the direction and criterion flags, the
        /// enabled input with its value and the option colours.
        /// </summary>
        private void MostrarFiltro(TipoFiltroEnum tipo, string valor, string acceso)
        {
            // An empty acceso means both directions.
            BlnAccesoTodos = acceso == string.Empty;
            BlnAccesoEntrada = acceso == "ENTRADA";
            BlnAccesoSalida = acceso == "SALIDA";
            BoolFiltraNinguno = tipo == TipoFiltroEnum.NINGUNO;
            // The criterion's flag and its input's enabling take the same value, so only the
            // chosen criterion's input is editable.
            BoolFiltraPlaca = EnableEntryPlaca = tipo == TipoFiltroEnum.PLACA;
            BoolFiltraTarjeton = EnableEntryTarjeton = tipo == TipoFiltroEnum.TARJETON;
            BoolFiltraCasa = EnablePickerCasa = tipo == TipoFiltroEnum.PROPIEDAD;
            ColorTextOpcionNinguno = BoolFiltraNinguno ? ColorActiveTextChoice : ColorDeactiveTextChoice;
            ColorTextOpcionPlaca = BoolFiltraPlaca ? ColorActiveTextChoice : ColorDeactiveTextChoice;
            ColorTextOpcionTarjeton = BoolFiltraTarjeton ? ColorActiveTextChoice : ColorDeactiveTextChoice;
            ColorTextOpcionCasa = BoolFiltraCasa ? ColorActiveTextChoice : ColorDeactiveTextChoice;
            // Values of the criteria not chosen are cleared, so switching criterion later starts
            // from an empty input.
            StrPlacas = tipo == TipoFiltroEnum.PLACA ? valor : null;
            StrNumTarjeton = tipo == TipoFiltroEnum.TARJETON ? valor : null;
            StrClaveProp = tipo == TipoFiltroEnum.PROPIEDAD ? valor : null;
            // Finds the unit whose Codigo as text equals the value, giving -1 when none does, such
            // as when the unit list has changed since the filter was applied.
            PickerCasaSelectedIndex = tipo == TipoFiltroEnum.PROPIEDAD ? ListaPropiedadesDisponibles.FindIndex(p => p.Codigo.ToString() == valor) : -1;
        }

        /// <summary>
        /// Runs on every closing of the pop-up. A closing from Cancelar passes; one from Filtrar
        /// stays open while the chosen criterion has no value, else the filter is applied and the
        /// first page reloaded.
        /// </summary>
        private async Task ValidarFiltro(CancelEventArgs e)
        {
            // The flag is used once: it is cleared here so the next closing from Filtrar is
            // validated.
            if (cancelandoFiltro)
            {
                cancelandoFiltro = false;
                return;
            }
            // The first set flag wins, in the order PLACA, TARJETON, PROPIEDAD; with none set the
            // result is NINGUNO.
            TipoFiltroEnum tipo = BoolFiltraPlaca ? TipoFiltroEnum.PLACA
                : BoolFiltraTarjeton ? TipoFiltroEnum.TARJETON
                : BoolFiltraCasa ? TipoFiltroEnum.PROPIEDAD
                : TipoFiltroEnum.NINGUNO;
            // With PROPIEDAD chosen but no unit picked, the value is null, so validation below
            // rejects it.
            string valor = tipo == TipoFiltroEnum.PLACA ? StrPlacas
                : tipo == TipoFiltroEnum.TARJETON ? StrNumTarjeton
                : tipo == TipoFiltroEnum.PROPIEDAD && PickerCasaSelectedIndex != -1 ? StrClaveProp
                : null;
            // For example, PLACA with "  " is rejected with its message, while NINGUNO passes
            // without any value.
            if (tipo != TipoFiltroEnum.NINGUNO && string.IsNullOrWhiteSpace(valor))
            {
                // Keeps the pop-up open and leaves the filter in force and the list unchanged.
                e.Cancel = true;
                await MostrarMensajeError(tipo == TipoFiltroEnum.PLACA ? "Capture las placas a buscar."
                    : tipo == TipoFiltroEnum.TARJETON ? "Capture el número de tarjetón a buscar."
                    : "Seleccione la casa a buscar.");
                return;
            }
            // Only here does the pop-up's choice become the filter in force.
            tipoFiltro = tipo;
            valorFiltro = valor;
            tipoAcceso = BlnAccesoEntrada ? "ENTRADA" : BlnAccesoSalida ? "SALIDA" : string.Empty;
            // Either a criterion or a single direction counts as a filter; both directions with
            // SALIDA chosen still shows the remove button and the active colour.
            BlnRemoveFilterBtn = tipoFiltro != TipoFiltroEnum.NINGUNO || tipoAcceso != string.Empty;
            ColorFiltroActivo = (Color)Application.Current.Resources[BlnRemoveFilterBtn ? "LightThemeMainBarColor" : "CommonTextColor"];
            // Raised before the load because CargarPagina(1) clears it at the end.
            IsBusy = true;
            await CargarPagina(1);
        }

        /// <summary>
        /// Puts the controls back to the filter in force and closes the pop-up.
        /// </summary>
        private void CancelarFiltro()
        {
            MostrarFiltro(tipoFiltro, valorFiltro, tipoAcceso);
            // Set before raising ClosePopUp, because the closing runs ValidarFiltro, which must
            // see it.
            cancelandoFiltro = true;
            ClosePopUp?.Invoke(this, EventArgs.Empty);
        }

        private async Task QuitarFiltro()
        {
            // Resets the filter in force first, so MostrarFiltro shows the controls at no filter.
            tipoFiltro = TipoFiltroEnum.NINGUNO;
            valorFiltro = null;
            tipoAcceso = string.Empty;
            MostrarFiltro(tipoFiltro, valorFiltro, tipoAcceso);
            BlnRemoveFilterBtn = false;
            ColorFiltroActivo = (Color)Application.Current.Resources["CommonTextColor"];
            IsBusy = true;
            await CargarPagina(1);
        }

        /// <summary>
        /// Shows the message for a failed server call. Returns true when the device is no longer
        /// authorised: the credentials are then cleared and the shell has left this page.
        /// </summary>
        private async Task<bool> RevisarRespuesta(int res)
        {
            // The cases compare against eGeneralCodes, whose values are the GlobalConstants codes
            // that ExecuteFunction returns.
            switch (res)
            {
                case (int)eGeneralCodes.NoServerConnection:
                    await MostrarMensajeError($"No se puede contactar al servidor.\nVerifique los parámetros de red / WiFi del dispositivo.");
                    break;
                case (int)eGeneralCodes.TimedOutError:
                    await MostrarMensajeError($"No se puede contactar al servidor.\nVerifique su conexión a Internet y/o los parámetros de red - WiFi del dispositivo.");
                    break;
                case (int)eGeneralCodes.NotNetworkData:
                    await MostrarMensajeError($"No hay conexión a Internet.\nVerifique los parámetros de red - WiFi de su dispositivo.");
                    break;
                // All three security codes share one message.
                case (int)eGeneralCodes.BadDeviceSignature:
                case (int)eGeneralCodes.BadTokenSignature:
                case (int)eGeneralCodes.BadDataSignature:
                    await MostrarMensajeError($"No se pudo leer la información.\nLos valores de seguridad no corresponden.");
                    break;
                case (int)eGeneralCodes.UsuarioNoVigente:
                    await MostrarMensajeError($"Este dispositivo ya no está autorizado.\nFavor de contactar a su administrador");
                    // The message is awaited first, then the credentials are cleared before the
                    // shell moves to the Accesos route.
                    await ClearUsernameCredentials();
                    await Shell.Current.GoToAsync($"//Accesos");
                    return true;
                // Covers EXCEPTION_AT_SERVER_SIDE and every code not listed above.
                default:
                    await MostrarMensajeError($"No se pudo leer la información.\nOcurrió un problema del lado del servidor.");
                    break;
            }
            // False tells the caller it may carry on with what it was doing.
            return false;
        }

        private async Task MostrarMensajeError(string mensaje)
        {
            // Awaited, so callers continue only after the page has finished with the message.
            await MostrarMensaje.Invoke(mensaje);
        }
        #endregion
    }
}
