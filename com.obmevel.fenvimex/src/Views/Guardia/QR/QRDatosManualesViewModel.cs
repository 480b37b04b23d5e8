/*
 * Registers a manual entry for a visitor who has no pass. On the first refresh it reads the
 * community key and its units from the cached data and builds the picker items. The page adds the
 * chosen units to ListaPropiedadesAgregadas. RegistrarEntradaCommand requires at least one added
 * unit and turns the picker red when none is added. It then builds an AccesoManualContainer from
 * the typed fields and those units and saves it as "ENTRADA" with no QR pass.
 */
using com.obmevel.fenvimex.Containers.DB;
using com.obmevel.SharedElementsNetCore.Containers;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    /// <summary>
    /// Manual entry: the units to visit come from the local cache of the community, the visitor
    /// is typed in, and the entry is sent as an AccesoManualContainer.
    /// </summary>
    class QRDatosManualesViewModel : QRDatosAccesoViewModel
    {
        /// <summary>
        /// Community key taken from the first cached community row. It stays null until
        /// ExecuteRefresh has run, or when the cache has no row.
        /// </summary>
        private string claveFracc;
        private string codTipoVisitante = "VISITA";
        private List<string> listaPropiedadesDisponibles;
        /// <summary>
        /// Starts as the same resource color that ResetPropsPickerColorCommand restores, so that
        /// command undoes the red warning.
        /// </summary>
        private Color colorPickerPropiedades = (Color)Application.Current.Resources["LightThemeTextColor3"];
        private ICommand getPageDataCommand;
        private ICommand registrarEntradaCommand;
        private ICommand resetPropsPickerColorCommand;

        public ICommand GetPageDataCommand => getPageDataCommand ??
            (getPageDataCommand = new Command(async () => await ExecuteRefresh()));

        public ICommand RegistrarEntradaCommand => registrarEntradaCommand ??
            (registrarEntradaCommand = new Command(async () => await RegistrarEntrada()));

        public ICommand ResetPropsPickerColorCommand => resetPropsPickerColorCommand ??
            (resetPropsPickerColorCommand = new Command(() => ColorPickerPropiedades = (Color)Application.Current.Resources["LightThemeTextColor3"]));

        /// <summary>
        /// Set once from the cache. While it is still null, ExecuteRefresh knows the units have not
        /// been read yet.
        /// </summary>
        public List<Propiedad> ListaPropiedadesDisponiblesOrig { get; private set; }

        public ObservableCollection<Propiedad> ListaPropiedadesAgregadas { get; } = new ObservableCollection<Propiedad>();

        /// <summary>
        /// Picker items: each unit's name, marked "->Morosidad<-" when the unit is in arrears; the
        /// page strips the mark to find the unit again.
        /// </summary>
        public List<string> ListaPropiedadesDisponibles
        {
            get => listaPropiedadesDisponibles;
            set { listaPropiedadesDisponibles = value; OnPropertyChanged(nameof(ListaPropiedadesDisponibles)); }
        }

        /// <summary>
        /// "VISITA", "SERVICIO_DOMESTICO" or "PROVEEDOR", the names of TipoVisitanteEnum.
        /// </summary>
        public string CodTipoVisitante
        {
            get => codTipoVisitante;
            set { codTipoVisitante = value; OnPropertyChanged(nameof(CodTipoVisitante)); }
        }

        public Color ColorPickerPropiedades
        {
            get => colorPickerPropiedades;
            set { colorPickerPropiedades = value; OnPropertyChanged(nameof(ColorPickerPropiedades)); }
        }

        /// <summary>
        /// The unit list is read on the first appearance only, so the units already added stay
        /// when the guard comes back from the camera.
        /// </summary>
        private async Task ExecuteRefresh()
        {
            if (ListaPropiedadesDisponiblesOrig == null)
            {
                var datos = await CargarFraccionamiento();
                claveFracc = datos.InternalObject1?.FirstOrDefault()?.ClaveFraccionamiento;
                // A null unit table gives empty lists. Estatus keeps the arrears flag that the
                // next step tests.
                ListaPropiedadesDisponiblesOrig = (datos.InternalObject2 ?? new List<PropiedadesTableDB>())
                    .Select(x => new Propiedad { Nombre = x.NombrePropiedad, Codigo = x.IDPropiedad, Estatus = x.EstatusMorosidad })
                    .ToList();
                // Example: unit "A-1" with EstatusMorosidad 1 and unit "B-2" with 0 give the items
                // "A-1 ->Morosidad<-" and "B-2". Only the value 1 adds the mark.
                ListaPropiedadesDisponibles = ListaPropiedadesDisponiblesOrig
                    .Select(x => x.Estatus == 1 ? x.Nombre + " ->Morosidad<-" : x.Nombre)
                    .ToList();
            }
            CargarFotos();
        }

        private async Task RegistrarEntrada()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;
                var faltantes = ValidarCamposEntrada();
                // When no unit has been added, the unit message goes first in the list and the
                // picker turns red until ResetPropsPickerColorCommand runs.
                if (ListaPropiedadesAgregadas.Count == 0)
                {
                    faltantes.Insert(0, "Propiedad a visitar");
                    ColorPickerPropiedades = (Color)Application.Current.Resources["FontColorRed"];
                }
                if (await AvisarFaltantes(faltantes))
                    return;

                // ClavePropiedadesVisitar maps each added unit's code to its name, so the added
                // units need distinct codes. ToDictionary throws on a repeated code, and finally
                // still clears IsBusy. StrTipoVisitante turns "SERVICIO_DOMESTICO" and "PROVEEDOR"
                // into their labels; any other code, including "VISITA", gives "Visita".
                var acceso = new AccesoManualContainer
                {
                    ClaveFracc = claveFracc,
                    NombreFraccionamiento = NombreFraccionamiento,
                    ClavePropiedadesVisitar = ListaPropiedadesAgregadas.ToDictionary(x => x.Codigo, x => x.Nombre),
                    NombreVisitante = NombreVisitante,
                    CodTipoVisitante = CodTipoVisitante,
                    StrTipoVisitante = CodTipoVisitante == "SERVICIO_DOMESTICO" ? "Servicio doméstico" : CodTipoVisitante == "PROVEEDOR" ? "Proveedor" : "Visita",
                    TipoAccesoVisitante = TipoAccesoVisitante,
                    Placas = Placas,
                    MarcaVehiculo = MarcaVehiculo,
                    ColorVehiculo = ColorVehiculo,
                    NumTarjeton = NumTarjeton,
                    NumCajon = NumCajon,
                    DetallesAdicionales = DetallesAdicionales
                };
                (acceso.IDGuardia, acceso.NombreGuardia, acceso.FechaAccesoUTC) = await CompletarDatosAcceso(acceso);

                // The manual container goes in the third argument and the QR pass slot is null,
                // the reverse of the QR entry page.
                await GuardarAcceso("ENTRADA", null, acceso);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
