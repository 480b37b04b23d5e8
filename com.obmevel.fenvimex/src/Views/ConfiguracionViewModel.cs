/*
 * Keeps two groups of on/off switches, one for entry and one for exit, and stores each group in
 * the application property dictionary as a single bit mask written as a decimal string.
 * GetPageDataCommand reads both masks back, falls back to defaults when they are absent or
 * unreadable, and sets each switch from its bit. The two registration commands do the reverse:
 * they OR the bits of the switches that are on and persist the result with SavePropertiesAsync.
 * Because the backing fields start out false, running a registration command before the load
 * command stores a mask of 0.
 */
using com.obmevel.fenvimex.Models;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;

namespace com.obmevel.fenvimex.Views {
    /// <summary>
    /// Configuracion View Model
    /// </summary>
    public class ConfiguracionViewModel : ItemViewModelParent {
        #region Fields

        /// <summary>
        /// Backing fields for the nine switches. The first seven map to entry bits 1 through 64 and
        /// the last two map to exit bits 1 and 2.
        /// </summary>
        private bool boolPeatonalFotoId;
        private bool boolVehicularFotoId;
        private bool boolFotoPlacas;
        private bool boolMarcaVehiculo;
        private bool boolColorVehiculo;
        private bool boolNumTarjeton;
        private bool boolNumCajon;
        private bool boolNumTarjetonSalida;
        private bool boolNombreVisitanteSalida;

        /// <summary>
        /// Each command field is created on the first read of its property and reused after that,
        /// so bindings always receive the same instance.
        /// </summary>
        private ICommand registroPermisoEntradaCommand;

        private ICommand registroPermisoSalidaCommand;

        private ICommand getPageDataCommand;

        #endregion

        #region Commands Public

        /// <summary>
        /// The lambda is async and Command runs it as a fire-and-forget call. Execute returns at
        /// the first await, so the caller is not told when the save finishes.
        /// </summary>
        public virtual ICommand RegistroPermisoSalidaCommand {
            get {
                return registroPermisoSalidaCommand ??
                    (registroPermisoSalidaCommand = new Command(async () => {
                        await RegistroPermisoSalida();
                    }));
            }
        }

        public virtual ICommand RegistroPermisoEntradaCommand {
            get {
                return registroPermisoEntradaCommand ??
                    (registroPermisoEntradaCommand = new Command(async () => {
                        await RegistroPermisoEntrada();
                    }));
            }
        }

        /// <summary>
        /// The load runs synchronously, so the switches already hold the stored values when Execute
        /// returns.
        /// </summary>
        public virtual ICommand GetPageDataCommand {
            get {
                return getPageDataCommand ??
                    (getPageDataCommand = new Command(() => {
                        ExecuteRefresh();
                    }));
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Every setter returns early when the value is unchanged. A refresh therefore raises
        /// PropertyChanged only for switches whose stored bit differs from their current state.
        /// </summary>
        public bool BoolNombreVisitanteSalida {
            get {
                return boolNombreVisitanteSalida;
            }
            set {
                if (boolNombreVisitanteSalida == value)
                    return;

                boolNombreVisitanteSalida = value;
                OnPropertyChanged("BoolNombreVisitanteSalida");
            }
        }
        public bool BoolNumTarjetonSalida {
            get {
                return boolNumTarjetonSalida;
            }
            set {
                if (boolNumTarjetonSalida == value)
                    return;

                boolNumTarjetonSalida = value;
                OnPropertyChanged("BoolNumTarjetonSalida");
            }
        }
        public bool BoolPeatonalFotoId {
            get {
                return boolPeatonalFotoId;
            }
            set {
                if (boolPeatonalFotoId == value)
                    return;

                boolPeatonalFotoId = value;
                OnPropertyChanged("BoolPeatonalFotoId");
            }
        }

        public bool BoolVehicularFotoId {
            get {
                return boolVehicularFotoId;
            }
            set {
                if (boolVehicularFotoId == value)
                    return;

                boolVehicularFotoId = value;
                OnPropertyChanged("BoolVehicularFotoId");
            }
        }

        public bool BoolFotoPlacas {
            get {
                return boolFotoPlacas;
            }
            set {
                if (boolFotoPlacas == value)
                    return;

                boolFotoPlacas = value;
                OnPropertyChanged("BoolFotoPlacas");
            }
        }

        public bool BoolMarcaVehiculo {
            get {
                return boolMarcaVehiculo;
            }
            set {
                if (boolMarcaVehiculo == value)
                    return;

                boolMarcaVehiculo = value;
                OnPropertyChanged("BoolMarcaVehiculo");
            }
        }

        public bool BoolColorVehiculo {
            get {
                return boolColorVehiculo;
            }
            set {
                if (boolColorVehiculo == value)
                    return;

                boolColorVehiculo = value;
                OnPropertyChanged("BoolColorVehiculo");
            }
        }

        public bool BoolNumTarjeton {
            get {
                return boolNumTarjeton;
            }
            set {
                if (boolNumTarjeton == value)
                    return;

                boolNumTarjeton = value;
                OnPropertyChanged("BoolNumTarjeton");
            }
        }

        public bool BoolNumCajon {
            get {
                return boolNumCajon;
            }
            set {
                if (boolNumCajon == value)
                    return;

                boolNumCajon = value;
                OnPropertyChanged("BoolNumCajon");
            }
        }
        #endregion 

        public ConfiguracionViewModel() {

        }
        /// <summary>
        /// Builds the exit mask: bit 1 for the visitor-name switch and bit 2 for the card-number
        /// switch. For example, with both switches on the mask is 1 | 2 = 3, which is stored as
        /// "3".
        /// </summary>
        async Task RegistroPermisoSalida() {
            ulong conigurator = 0;

            if (BoolNombreVisitanteSalida) {
                conigurator |= 1ul;
            }

            if (BoolNumTarjetonSalida) {
                conigurator |= 2ul;
            }

            // If the dictionary is null, nothing is written and nothing is saved.
            IDictionary<string, object> properties = App.Current.Properties;
            if (properties != null) {
                properties["fenvimexpermsalida"] = conigurator.ToString();
                await App.Current.SavePropertiesAsync();
            }
        }

        /// <summary>
        /// Builds the entry mask with one bit per switch, from 1 up to 64. For example, turning on
        /// the pedestrian photo, the plate photo and the card number gives 1 | 4 | 32 = 37, which
        /// is stored as "37".
        /// </summary>
        async Task RegistroPermisoEntrada() {
            ulong conigurator = 0;

            if (BoolPeatonalFotoId) {
                conigurator |= 1ul;
            }

            if (BoolVehicularFotoId) {
                conigurator |= 2ul;
            }

            if (BoolFotoPlacas) {
                conigurator |= 4ul;
            }

            if (BoolMarcaVehiculo) {
                conigurator |= 8ul;
            }

            if (BoolColorVehiculo) {
                conigurator |= 16ul;
            }

            if (BoolNumTarjeton) {
                conigurator |= 32ul;
            }

            if (BoolNumCajon) {
                conigurator |= 64ul;
            }

            // The mask is first written into the in-memory dictionary and then persisted by
            // SavePropertiesAsync. If the dictionary is null, the mask is lost.
            IDictionary<string, object> properties = App.Current.Properties;
            if (properties != null) {
                properties["fenvimexpermentrada"] = conigurator.ToString();
                await App.Current.SavePropertiesAsync();
            }
        }

        /// <summary>
        /// The defaults apply when no value has been stored. Entry 35 = 1 + 2 + 32 turns on the
        /// pedestrian photo, the vehicle photo and the card number. Exit 2 turns on only the exit
        /// card number.
        /// </summary>
        void ExecuteRefresh() {
            ulong conigurator = 35ul;
            ulong configuratorSalida = 2ul;
            IDictionary<string, object> properties = App.Current.Properties;
            if (properties != null) {
                // A missing key or an empty string keeps the default, and so does a null
                // dictionary.
                if (properties.ContainsKey("fenvimexpermentrada")) {
                    string nconfigurator = (string)properties["fenvimexpermentrada"];
                    if (!string.IsNullOrEmpty(nconfigurator)) {
                        // A non-numeric string throws FormatException. A negative or too-large
                        // number throws OverflowException. Both cases fall back to the default
                        // mask and do not stop the refresh.
                        try {
                            conigurator = Convert.ToUInt64(nconfigurator);
                        } catch (Exception) {
                            conigurator = 35ul;
                        }
                    }
                }
                if (properties.ContainsKey("fenvimexpermsalida")) {
                    string nconfigurator = (string)properties["fenvimexpermsalida"];
                    if (!string.IsNullOrEmpty(nconfigurator)) {
                        try {
                            configuratorSalida = Convert.ToUInt64(nconfigurator);
                        } catch (Exception) {
                            configuratorSalida = 2ul;
                        }
                    }
                }
            }
            // Each switch is true only when its own bit is set, and bits above 64 are ignored. For
            // example, a mask of 37 gives 37 & 1 = 1 (on), 37 & 2 = 0 (off), 37 & 4 = 4 (on) and
            // 37 & 32 = 32 (on).
            BoolPeatonalFotoId = ((conigurator & 1ul)
                == 1ul) ? true : false;
            BoolVehicularFotoId = ((conigurator & 2ul)
                == 2ul) ? true : false;
            BoolFotoPlacas = ((conigurator & 4ul)
                == 4ul) ? true : false;
            BoolMarcaVehiculo = ((conigurator & 8ul)
                == 8ul) ? true : false;
            BoolColorVehiculo = ((conigurator & 16ul)
                == 16ul) ? true : false;
            BoolNumTarjeton = ((conigurator & 32ul)
                == 32ul) ? true : false;
            BoolNumCajon = ((conigurator & 64ul)
                == 64ul) ? true : false;

            // The exit switches are decoded the same way from the separate exit mask. A stored
            // value of 3 turns both of them on.
            BoolNombreVisitanteSalida = ((configuratorSalida & 1ul)
                == 1ul) ? true : false;
            BoolNumTarjetonSalida = ((configuratorSalida & 2ul)
                == 2ul) ? true : false;
        }
    }
}
