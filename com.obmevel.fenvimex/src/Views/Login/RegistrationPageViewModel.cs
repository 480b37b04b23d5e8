/*
 * Runs the device registration screen: it shows the device's identifier split into four parts plus
 * a check digit, and takes an eight-character hexadecimal validation code. Login chains these
 * steps: check the code, check the network, make sure a device ID is stored, read the location,
 * read the device info, register the device with the server, store the returned condominiums and
 * properties locally, save the returned password, log in, then fetch and store base dates. Any
 * step that returns a non-zero code stops the chain and raises DisplayAlertMessage. IsBusy blocks
 * re-entry while Login runs. The device ID and password live in Application.Current.Properties
 * under "fenvimexusr" and "fenvimexpwd".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using com.obmevel.SharedElementsNetCore.Containers;
using com.obmevel.SharedElementsNetCore.Calculations;
using com.obmevel.fenvimex.Common;
using com.obmevel.fenvimex.DB;
using com.obmevel.fenvimex.Containers.DB;
using System.Windows.Input;
using System.Threading;
using com.obmevel.fenvimex.Models;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using com.obmevel.SharedElementsNetCore.Global;

namespace com.obmevel.fenvimex.Views.Login
{

	internal class RegistrationPageViewModel : ItemViewModelParent
	{
		private ICommand loginCommand, establishUsernameCommand;
		/// <summary>
		/// valorConf1 to valorConf4 and dvConf hold the display pieces of the device ID set by
		/// EstablishUsername; codigoValidacion is written only through OnTextChangedToUppercase.
		/// </summary>
		private string valorConf1, valorConf2, valorConf3, valorConf4, dvConf, codigoValidacion;
		private bool mostrarErrorCodigo, mostrarBoton, isBusy;

		/// <summary>
		/// Both letter cases are accepted while typing, because the text is uppercased afterwards
		/// and RegExp checks only the uppercase form.
		/// </summary>
		private const string caracteresHexadecimales = "abcdefABCDEF0123456789";
		/// <summary>
		/// Replaced with a new source on every GetGeoLocationInfo call, so cancelling it affects
		/// only the location request that is currently running.
		/// </summary>
		public CancellationTokenSource Cts { get; set; }
		public EventHandler<string> DisplayAlertMessage;
		/// <summary>
		/// Regular Expression que compara con valores hexadecimales
		/// </summary>
		public Regex RegExp { get; private set; }

		/// <summary>
		/// Login sets this on entry and resets it in its finally block; a second Login call while
		/// it is true returns -1 and does nothing.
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

		public bool MostrarErrorCodigo
		{
			get => mostrarErrorCodigo;
			set
			{
				if (mostrarErrorCodigo == value)
					return;
				mostrarErrorCodigo = value;
				OnPropertyChanged(nameof(MostrarErrorCodigo));
			}
		}

		public bool MostrarBoton
		{
			get => mostrarBoton;
			set
			{
				if (mostrarBoton == value)
					return;
				mostrarBoton = value;
				OnPropertyChanged(nameof(MostrarBoton));
			}
		}

		/// <summary>
		/// The setter does not assign the field itself; OnTextChangedToUppercase stores the
		/// uppercased or trimmed text, and the notification then sends that value back to the view.
		/// </summary>
		public string CodigoValidacion
		{
			get => codigoValidacion;
			set
			{
				if (codigoValidacion == value)
					return;
				OnTextChangedToUppercase(value);
				OnPropertyChanged(nameof(CodigoValidacion));
			}
		}

		public string ValorConf1
		{
			get => valorConf1;
			set
			{
				if (valorConf1 == value)
					return;
				valorConf1 = value;
				OnPropertyChanged(nameof(ValorConf1));
			}
		}
		public string ValorConf2
		{
			get => valorConf2;
			set
			{
				if (valorConf2 == value)
					return;
				valorConf2 = value;
				OnPropertyChanged(nameof(ValorConf2));
			}
		}
		public string ValorConf3
		{
			get => valorConf3;
			set
			{
				if (valorConf3 == value)
					return;
				valorConf3 = value;
				OnPropertyChanged(nameof(ValorConf3));
			}
		}
		public string ValorConf4
		{
			get => valorConf4;
			set
			{
				if (valorConf4 == value)
					return;
				valorConf4 = value;
				OnPropertyChanged(nameof(ValorConf4));
			}
		}
		public string DVConf
		{
			get => dvConf;
			set
			{
				if (dvConf == value)
					return;
				dvConf = value;
				OnPropertyChanged(nameof(DVConf));
			}
		}

		public RegistrationPageViewModel()
		{
			MostrarErrorCodigo = false;
			MostrarBoton = true;
			IsBusy = false;
			// Matches only exactly eight uppercase hexadecimal characters, so a code must have
			// been uppercased before it is checked.
			this.RegExp = new Regex(@"^[A-F0-9]{8}$");
		}


		public ICommand EstablishUsernameCommand
		{
			// Created lazily with ??=, so the view always binds to the same command instance.
			get { return establishUsernameCommand ??= new Command(async () => await EstablishUsername()); }
		}

		public ICommand OnLoginCommand
		{
			get
			{
				return loginCommand ??= new Command(async () => await LoginMaster());
			}
		}

		/// <summary>
		/// Retries Login once, after 500 ms, only when the server call itself could not be made.
		/// Login shows no message for that code, so the alert appears here, and only after the
		/// second attempt also fails.
		/// </summary>
		private async Task LoginMaster()
		{
			int res = await this.Login();
			if (res == GlobalConstants.SERVER_CANNOT_CALL_REST_FUNCTION)
			{
				await Task.Delay(500);
				res = await this.Login();
				if (res == GlobalConstants.SERVER_CANNOT_CALL_REST_FUNCTION)
				{
					DisplayAlertMessage?.Invoke(this, $"No se puede llamar al servidor.\nVerifique su conexión a Internet e intente de nuevo.");
				}
			}
		}

		/// <summary>
		/// Example: typing "ab" stores "AB". Typing "ab1z" fails the hex check, so the last
		/// character is removed from the text as typed, giving "ab1". Only one character is
		/// dropped, so this assumes the bad character was the last one entered.
		/// </summary>
		private void OnTextChangedToUppercase(string val)
		{
			if (string.IsNullOrEmpty(val))
			{
				codigoValidacion = val;
				return;
			}
			codigoValidacion = val.ToUpperInvariant();

			// Checked on the original input; a lowercase hex letter passes because
			// caracteresHexadecimales lists both cases.
			bool check = val.ToCharArray().All(x => caracteresHexadecimales.Contains(x));
			// The error flag is only cleared here; setting it is left to Login when validation
			// fails.
			if (check && MostrarErrorCodigo)
				MostrarErrorCodigo = false;
			string newValor = check ? codigoValidacion : val.Remove(val.Length - 1);
			if (newValor.CompareTo(codigoValidacion) != 0)
				codigoValidacion = newValor;
		}

		/// <summary>
		/// Returns 0 when the code has exactly eight uppercase hex characters and clears the error
		/// flag, otherwise -1. The length check repeats what the regex already requires.
		/// </summary>
		public int ValidateConfirmationCode()
		{
			int res = -1;
			if (!string.IsNullOrEmpty(CodigoValidacion) && CodigoValidacion.Length == 8 &&
				RegExp.Match(CodigoValidacion).Success)
			{
				MostrarErrorCodigo = false;
				res = 0;
			}
			return res;
		}

		/// <summary>
		/// Fills the caller's container from Xamarin.Essentials DeviceInfo and maps the platform
		/// and idiom to fixed strings, with "Otra" and "Desconocido" for values not listed. Returns
		/// 0 on success or -1 if any read throws.
		/// </summary>
		public int GetDeviceInfo(ref DispositivosContainer container)
		{
			int res;

			try
			{
				container.Modelo = DeviceInfo.Model;
				container.NombreDispositivo = DeviceInfo.Name;
				container.Fabricante = DeviceInfo.Manufacturer;
				if (DeviceInfo.Platform.Equals(DevicePlatform.Android))
					container.Plataforma = "Android";
				else if (DeviceInfo.Platform.Equals(DevicePlatform.iOS))
					container.Plataforma = "iOS";
				else if (DeviceInfo.Platform.Equals(DevicePlatform.macOS))
					container.Plataforma = "macOS";
				else if (DeviceInfo.Platform.Equals(DevicePlatform.Tizen))
					container.Plataforma = "Tizen";
				else if (DeviceInfo.Platform.Equals(DevicePlatform.UWP))
					container.Plataforma = "UWP";
				else
					container.Plataforma = "Otra";
				container.VersionPlataforma = DeviceInfo.VersionString;
				if (DeviceInfo.Idiom.Equals(DeviceIdiom.Desktop))
					container.TipoDispositivo = "Desktop";
				else if (DeviceInfo.Idiom.Equals(DeviceIdiom.Phone))
					container.TipoDispositivo = "Phone";
				else if (DeviceInfo.Idiom.Equals(DeviceIdiom.Tablet))
					container.TipoDispositivo = "Tablet";
				else if (DeviceInfo.Idiom.Equals(DeviceIdiom.TV))
					container.TipoDispositivo = "TV";
				else if (DeviceInfo.Idiom.Equals(DeviceIdiom.Watch))
					container.TipoDispositivo = "Watch";
				else
					container.TipoDispositivo = "Desconocido";
				res = 0;
			}
			catch (Exception)
			{
				res = -1;
			}

			return res;
		}

		/// <summary>
		/// Returns 0 when coordinates were written, or an error code taken from the Essentials
		/// exception type. Every failure, and the null-location case, builds a parameter dictionary
		/// that the finally block logs.
		/// </summary>
		public async Task<int> GetGeoLocationInfo(DispositivosContainer container)
		{
			int res = -1;
			Dictionary<string, string> dicParam = null;
			try
			{
				// Default accuracy with a 40-second timeout. A timeout or cancellation that throws
				// ends up in the general catch and returns -1.
				GeolocationRequest request = new GeolocationRequest(GeolocationAccuracy.Default, TimeSpan.FromSeconds(40));
				Cts = new CancellationTokenSource();

				Location location = await Geolocation.GetLocationAsync(request, Cts.Token);

				if (location != null)
				{
					container.UbicacionLatitud = location.Latitude.ToString();
					container.UbicacionLongitud = location.Longitude.ToString();
					res = 0;
				}
				else
				{
					// A null location still returns 0; fixed coordinates are written in its place,
					// and the event is logged.
					dicParam = new Dictionary<string, string>();
					dicParam.Add("nombre_error", "location is null");
					dicParam.Add("tipo_error", "GetGeoLocationInfo_falla");
					container.UbicacionLatitud = "20.588038023610572";
					container.UbicacionLongitud = "-100.38767505706682";
					res = 0;
				}
			}
			catch (FeatureNotSupportedException)
			{
				dicParam = new Dictionary<string, string>();
				dicParam.Add("nombre_error", "FeatureNotSupportedException");
				dicParam.Add("tipo_error", "GetGeoLocationInfo_falla");
				res = GlobalConstants.NO_GEOLOCATION_SUPPORTED;
			}
			catch (FeatureNotEnabledException)
			{
				dicParam = new Dictionary<string, string>();
				dicParam.Add("nombre_error", "FeatureNotSupportedException");
				dicParam.Add("tipo_error", "GetGeoLocationInfo_falla");
				res = GlobalConstants.NO_GEOLOCATION_ENABLED;
			}
			catch (PermissionException)
			{
				dicParam = new Dictionary<string, string>();
				dicParam.Add("nombre_error", "PermissionException");
				dicParam.Add("tipo_error", "GetGeoLocationInfo_falla");
				res = GlobalConstants.NO_GEOLOCATION_PERMISSION;
			}
			catch (Exception ex)
			{
				dicParam = new Dictionary<string, string>();
				dicParam.Add("nombre_error", "Exception");
				dicParam.Add("tipo_error", "GetGeoLocationInfo_falla");
				dicParam.Add("mensaje", ex.Message ?? string.Empty);
				res = -1;
			}
			finally
			{
				// dicParam stays null on a successful read, so logging happens only on the
				// fallback or error paths, and each one logs two events with the same parameters.
				if (dicParam != null && dicParam.Count > 0)
				{
					businessLogic.LogEvent("Excepcion_Base", dicParam);
					businessLogic.LogEvent("Conexion_al_servidor_TimedOut", dicParam);
				}
			}

			return res;
		}

		/// <summary>
		/// Replaces the local base-date table with the given list. Returns -1 for a null list or
		/// for any failed save, and clears the table again so no partial set remains. An empty list
		/// leaves the table empty and returns 0.
		/// </summary>
		private async Task<int> RegistrarFechasBase(List<FraccionamientosContainer> datos)
		{
			int res = -1;

			if (datos != null)
			{
				try
				{
					var db = await FenviMexDB.Instance;

					// The table is cleared first, so a failure at any later point leaves it empty
					// instead of mixing old and new rows.
					await db.DeleteTableFechasBase();
					res = 0;
					foreach (var dato in datos)
					{
						FechasBaseTableDB table = new FechasBaseTableDB
						{
							ClaveFraccionamiento = dato.ClaveFraccionamiento,
							FechaBase = dato.NombreFraccionamiento,
							ShortTimeZone = dato.ShortTimeZone
						};
						// GuardadRegistroFechaBase returning 0 is treated as a failed insert.
						if (await db.GuardadRegistroFechaBase(table) == 0)
						{
							await db.DeleteTableFechasBase();
							res = -1;
							break;
						}
					}
				}
				catch (Exception)
				{
					res = -1;
				}
			}
			else
				res = -1;

			return res;
		}

		/// <summary>
		/// Replaces the local condominium and property tables with the server's dictionary, which
		/// is keyed by condominium code. Returns 0 when every row is saved; a failed save clears
		/// both tables and returns -1. A null dictionary returns -1 and an empty one returns 0.
		/// </summary>
		private async Task<int> RegistrarPropiedades(Dictionary<string, FraccionamientosContainer> dicPropiedades)
		{
			int res = -1;

			if (dicPropiedades != null)
			{
				try
				{
					var db = await FenviMexDB.Instance;

					await db.DeleteTableFraccionamientos();
					await db.DeleteTablePropiedades();

					res = 0;
					foreach (string condo in dicPropiedades.Keys)
					{
						FraccionamientosContainer fraccContainer = dicPropiedades[condo];
						// A null entry stops the loop with -1; rows already saved for earlier keys
						// are left in place.
						if (fraccContainer == null)
						{
							res = -1;
							break;
						}

						FraccionamientosTableDB fraccTablaDB = new FraccionamientosTableDB
						{
							ClaveFraccionamiento = condo,
							NombreFraccionamiento = fraccContainer.NombreFraccionamiento,
							RefreshUTCTime = DateTime.UtcNow.AddHours(1)
						};
						if (fraccContainer.LogoImage != null)
						{
							// The logo bytes are stored as a Base64 string; rows without a logo
							// keep Logo unset.
							fraccTablaDB.Logo = Convert.ToBase64String(fraccContainer.LogoImage);
						}
						if (await db.GuardadRegistroFraccionamientos(fraccTablaDB) == 0)
						{
							await db.DeleteTableFraccionamientos();
							await db.DeleteTablePropiedades();

							res = -1;
							break;
						}

						Dictionary<string, PropiedadesContainer> fraccProps = fraccContainer.Propiedades;
						// A null Propiedades dictionary throws here and is turned into -1 by the
						// catch.
						foreach (string prop in fraccProps.Keys)
						{
							PropiedadesContainer prpContainer = fraccProps[prop];
							PropiedadesTableDB propTablaDB = new PropiedadesTableDB
							{
								ClaveFracc = condo,
								IDPropiedad = prpContainer.IDPropiedad,
								NombrePropiedad = prpContainer.NombrePropiedad,
								EstatusMorosidad = prpContainer.EstatusMorosidad
							};
							if (await db.GuardadRegistroPropiedades(propTablaDB) == 0)
							{
								await db.DeleteTableFraccionamientos();
								await db.DeleteTablePropiedades();

								res = -1;
								// This break leaves only the inner loop, which is why res is
								// checked again below to stop the outer loop.
								break;
							}
						}
						if (res != 0)
							break;
					}
				}
				catch (Exception)
				{
					res = -1;
				}
			}

			return res;
		}

		/// <summary>
		/// Returns the code of the step that stopped the chain. A server login result of
		/// SERVER_CANNOT_CALL_REST_FUNCTION is passed back unchanged so LoginMaster can retry.
		/// </summary>
		public async Task<int> Login()
		{
			int res = -1;

			IDictionary<string, object> appProperties = Application.Current.Properties;
			if (!IsBusy)
			{
				try
				{
					IsBusy = true;
					// A short pause after IsBusy is set, before any work starts.
					await Task.Delay(200);
					DispositivosContainer dispContainer = new DispositivosContainer();
					res = ValidateConfirmationCode();
					if (res == 0)
					{
						res = CheckNetwork();
						if (res == 0)
						{
							if (appProperties != null)
							{
								// Creates and persists a new device ID if none is stored yet, so
								// the lookup below finds the key.
								if (!appProperties.ContainsKey("fenvimexusr"))
									await AsignarNuevoIDDispositivo(appProperties);

								// An empty stored ID cannot be used to register, so the button is
								// hidden and the user is told to reinstall.
								if (!string.IsNullOrEmpty((string)appProperties["fenvimexusr"]))
								{
									res = await GetGeoLocationInfo(dispContainer);
									if (res == 0)
									{
										res = GetDeviceInfo(ref dispContainer);

										if (res == 0)
										{
											dispContainer.IdDispositivo = businessLogic.idDispositivo;
											dispContainer.IdDispositivoEnc = businessLogic.idDispositivoEncriptado;
											dispContainer.CodigoValidacion = CodigoValidacion;
											// InternalObject1 is the password the server assigns
											// to the device, and InternalObject2 holds the
											// condominiums with their properties. Both must be
											// present before anything is stored.
											GeneralResult<Tuplos<string, Dictionary<string, FraccionamientosContainer>>> finalRes =
												await ExecuteFunction(businessLogic.RegistrarDispositivo, dispContainer);

											if (finalRes.Res == 0 &&
												!(finalRes.InternalObject is null) &&
												!string.IsNullOrEmpty(finalRes.InternalObject.InternalObject1) &&
												!(finalRes.InternalObject.InternalObject2 is null))
											{
												res = await RegistrarPropiedades(finalRes.InternalObject.InternalObject2);
												if (res != 0)
												{
													IsBusy = false;
													DisplayAlertMessage?.Invoke(this, "No se pudieron registrar las propiedades del / de los fraccionamiento(s) asignado(s).\nFavor de contactar a la administración.");
													return res;
												}
												// The password is saved to application properties
												// before the login call that uses it, so it is kept
												// even if that login fails.
												appProperties["fenvimexpwd"] = finalRes.InternalObject.InternalObject1;
												await Application.Current.SavePropertiesAsync();
												GeneralResult<LoginRequestFirstTimeContainer> resLogin =
													await ExecuteFunctionLogin(businessLogic.idDispositivo, finalRes.InternalObject.InternalObject1);
												res = resLogin.Res;
												// Only after a successful login are the base dates
												// fetched; an empty list counts as a failure and
												// shows an alert.
												if (resLogin.Res == 0)
												{
													GeneralResult<RespuestaListaObjetos<List<FraccionamientosContainer>, FraccionamientosContainer>> resFechasMinimas =
														await ExecuteFunction(businessLogic.ObtenerFechasMinimasPorFracc);
													if (resFechasMinimas != null)
													{
														res = resFechasMinimas.Res;
														if (resFechasMinimas.Res == 0 &&
															!(resFechasMinimas.InternalObject is null) &&
															resFechasMinimas.InternalObject.ListaObjetos != null &&
															resFechasMinimas.InternalObject.ListaObjetos.Count > 0)
														{
															res = await RegistrarFechasBase(resFechasMinimas.InternalObject.ListaObjetos);
															if (res != 0)
															{
																IsBusy = false;
																DisplayAlertMessage?.Invoke(this, "No se pudieron registrar las fechas base del / de los fraccionamiento(s) asignado(s).\nFavor de contactar a la administración.");
																return res;
															}

															// Navigation happens only once the properties,
															// password and base dates have all been stored.
															await Shell.Current.GoToAsync("//Accesos");
														}
														else
														{
															IsBusy = false;
															DisplayAlertMessage?.Invoke(this, "No se pudo registrar las fechas base del / de los fraccionamiento(s) asignado(s).\nFavor de contactar a la administración.");
														}
													}
													else
													{
														IsBusy = false;
														DisplayAlertMessage?.Invoke(this, "No se pudo llevar a cabo el registro de las fechas base del / de los fraccionamiento(s) asignado(s).\nFavor de contactar a la administración.");
													}
												}
												else
												{
													IsBusy = false;
													switch (resLogin.Res)
													{
														case GlobalConstants.DEVICE_IS_NO_LONGER_AUTHORIZED:
															// A device that is no longer authorized has its
															// stored credentials cleared before the user is
															// told.
															await ClearUsernameCredentials();
															DisplayAlertMessage?.Invoke(this, "Este dispositivo ya no está autorizado.\nFavor de contactar a su administrador");
															break;
														case GlobalConstants.NO_INTERNET_DETECTED:
															DisplayAlertMessage?.Invoke(this, "No hay conexión a Internet.\nVerifique los parámetros de red - WiFi de su dispositivo.");
															break;
														case GlobalConstants.SERVER_CONNECTION_TIMEOUT:
															DisplayAlertMessage?.Invoke(this, "No se puede contactar al servidor.\nVerifique los parámetros de red / WiFi del dispositivo.");
															break;
														case GlobalConstants.SERVER_CANNOT_CALL_REST_FUNCTION:
															// No alert here, because LoginMaster shows one if
															// the retry also fails.
															res = GlobalConstants.SERVER_CANNOT_CALL_REST_FUNCTION;
															break;
														case GlobalConstants.SERVER_CONNECTION_FAILURE:
															DisplayAlertMessage?.Invoke(this, "No se puede contactar al servidor.\nVerifique su conexión a Internet y/o los parámetros de red - WiFi del dispositivo.");
															break;
														default:
															DisplayAlertMessage?.Invoke(this, "No se pueden confirmar los valores proporcionados.\nFavor de volver a intentarlo.");
															break;
													}
												}
											}
											else
											{
												IsBusy = false;
												switch (finalRes.Res)
												{
													case GlobalConstants.NO_INTERNET_DETECTED:
														DisplayAlertMessage?.Invoke(this, "No hay conexión a Internet.\nVerifique los parámetros de red - WiFi de su dispositivo.");
														break;
													case GlobalConstants.SERVER_CONNECTION_TIMEOUT:
														DisplayAlertMessage?.Invoke(this, "No se puede contactar al servidor.\nVerifique los parámetros de red / WiFi del dispositivo.");
														break;
													case GlobalConstants.EXCEPTION_AT_SERVER_SIDE:
														DisplayAlertMessage?.Invoke(this, "No se pudo registrar el dispositivo con el servidor.\nOcurrió un problema del lado del servidor.\nFavor de contactar a su administrador");
														break;
													case GlobalConstants.SERVER_CONNECTION_FAILURE:
														DisplayAlertMessage?.Invoke(this, "No se puede contactar al servidor.\nVerifique su conexión a Internet y/o los parámetros de red - WiFi del dispositivo.");
														break;
													case GlobalConstants.CANNOT_ENCRYPT_VALIDATON_CODE:
														DisplayAlertMessage?.Invoke(this, "No se pudo registrar el dispositivo.\nLos valores de seguridad no corresponden.\nFavor de contactar a su administrador");
														break;
													case GlobalConstants.CANNOT_ASSIGN_VALID_PASSWORD_TO_DEVICE:
														DisplayAlertMessage?.Invoke(this, "No se pudo registrar el dispositivo ya que no se pudo generar un valor nuevo para la contraseña.\nFavor de contactar a la administración.");
														break;
													case GlobalConstants.DEVICE_ID_NOT_PREREGISTERED:
														DisplayAlertMessage?.Invoke(this, "Este dispositivo no ha sido pre-registrado para tener acceso.\nFavor de contactar a la administración para que se realize el pre-registro.");
														break;
													case GlobalConstants.DEVICE_VALIDATION_CODE_IS_INVALID:
														DisplayAlertMessage?.Invoke(this, "El código de validación no es correcto.\nFavor de contactar a la administración para obtener el valor correspondiente.");
														break;
													case GlobalConstants.DEVICE_ID_PREREGISTRATION_IS_NOT_PENDING:
														DisplayAlertMessage?.Invoke(this, "Este dispositivo ya había sido registrado con anterioridad.\nFavor de contactar a la administración para realizar nuevamente el pre-registro.");
														break;
													case GlobalConstants.CANNOT_CREATE_DUMMY_PREREGISTRY_FOR_GOOGLE:
														DisplayAlertMessage?.Invoke(this, "No se pudo realizar el pre-registro de prueba para Google.\nFavor de contactar al desarrollador.");
														break;
													case GlobalConstants.DEVICE_ID_PREREGISTRATION_HAS_NO_CONDOS:
														DisplayAlertMessage?.Invoke(this, "No se pudo registrar el dispositivo porque no cuenta con fraccionamientos asociados.\nFavor de contactar a la administración.");
														break;
													case GlobalConstants.CANNOT_GET_PROPERTIES_LIST:
														DisplayAlertMessage?.Invoke(this, "No se pudo registrar el dispositivo porque no se pueden leer las propiedades asociadas.\nFavor de contactar a la administración.");
														break;
													case GlobalConstants.CANNOT_REGISTER_DEVICE:
														DisplayAlertMessage?.Invoke(this, "No se pudo registrar el dispositivo con el servidor.\nFavor de contactar a la administración.");
														break;
													default:
														DisplayAlertMessage?.Invoke(this, $"No se pudo registrar el dispositivo con el servidor.\nVerifique su conexión a Internet y vuelva a intentarlo.");
														break;
												}
											}
										}
										else
										{
											// IsBusy is not reset in this branch; the finally
											// block below does it.
											DisplayAlertMessage?.Invoke(this, $"El dispositivo no permite obtener la información del sistema operativo.\nFavor de validar los permisos.");
										}
									}
									else
									{
										IsBusy = false;
										switch (res)
										{
											// GetGeoLocationInfo in this class does not return
											// this code; it is handled alongside the codes it does
											// return.
											case GlobalConstants.MOCK_GEOLOCATION_PROVIDED:
												DisplayAlertMessage?.Invoke(this, $"La ubicación detectada no coincide con una ubicación real.\nVerifique la configuración de su dispositivo.");
												break;
											case GlobalConstants.NO_GEOLOCATION_ENABLED:
												DisplayAlertMessage?.Invoke(this, "El dispositivo no permite obtener su ubicación actual\nVerifique las capacidades de su dispositivo.");
												break;
											case GlobalConstants.NO_GEOLOCATION_SUPPORTED:
												DisplayAlertMessage?.Invoke(this, "El dispositivo no permite obtener su ubicación actual\nVerifique las capacidades de su dispositivo.");
												break;
											case GlobalConstants.NO_GEOLOCATION_PERMISSION:
												DisplayAlertMessage?.Invoke(this, "El dispositivo no permite obtener su ubicación actual\nVerifique los permisos en la configuración de su dispositivo y vuelva a intentar.");
												break;
											default:
												DisplayAlertMessage?.Invoke(this, "El dispositivo no permite obtener su ubicación actual.\nFavor de validar los permisos.");
												break;
										}
									}
								}
								else
								{
									IsBusy = false;
									MostrarBoton = false;
									DisplayAlertMessage?.Invoke(this, "No se pudo obtener el identificador de este dispositivo.\nFavor de borrar e instalar la aplicación nuevamente.");
								}
							}
							else
							{
								IsBusy = false;
								MostrarBoton = false;
								DisplayAlertMessage?.Invoke(this, "No se pudo obtener el identificador de este dispositivo.\nFavor de borrar e instalar la aplicación nuevamente.");
							}
						}
						else
						{
							IsBusy = false;
							DisplayAlertMessage?.Invoke(this, "No hay conexión a Internet.\nVerifique los parámetros de red - WiFi de su dispositivo.");
						}
					}
					else
					{
						IsBusy = false;
						MostrarErrorCodigo = true;
						DisplayAlertMessage?.Invoke(this, "Para proseguir tiene que proporcionar un código de validación.\nFavor de contactar a la administración si no lo tiene.");
					}
				}
				catch (Exception)
				{
					IsBusy = false;
					DisplayAlertMessage?.Invoke(this, "No se pudo validar el estado general de este dispositivo.\nFavor de borrar e instalar la aplicación nuevamente.");
				}
				finally
				{
					// Runs on every path, including the early returns, so the screen never stays
					// busy after Login ends.
					IsBusy = false;
				}
			}

			return res;
		}

		/// <summary>
		/// Makes sure a non-empty device ID exists, creating one if the key is missing or empty,
		/// then splits it into four display parts and a lowercase check digit.
		/// </summary>
		public async Task EstablishUsername()
		{
			string username = string.Empty;
			IDictionary<string, object> appProperties = Application.Current.Properties;
			if (appProperties != null)
			{
				if (!appProperties.ContainsKey("fenvimexusr"))
				{
					await AsignarNuevoIDDispositivo(appProperties);
				}
				else
				{
					username = (string)appProperties["fenvimexusr"];
					if (string.IsNullOrEmpty(username))
					{
						await AsignarNuevoIDDispositivo(appProperties);
					}
				}

				if (appProperties.ContainsKey("fenvimexusr"))
				{
					username = (string)appProperties["fenvimexusr"];
					if (!string.IsNullOrEmpty(username))
					{
						// Each of the first three parts is a quarter of the ID and the last part
						// also takes the remainder. A 32-character ID gives 8, 8, 8, 8; a length
						// of 10 gives 2, 2, 2, 4.
						int largoParte = username.Length / 4;
						int resto = username.Length % 4;
						int inicio = 0;
						ValorConf1 = username.Substring(inicio, largoParte);
						inicio += largoParte;
						ValorConf2 = username.Substring(inicio, largoParte);
						inicio += largoParte;
						ValorConf3 = username.Substring(inicio, largoParte);
						inicio += largoParte;
						ValorConf4 = username.Substring(inicio, largoParte + resto);
						DVConf = CheckDigits.CalculateAlphanumericCheckDigit(username, true).ToLower();
						// Clears any previously typed validation code whenever the ID is shown
						// again.
						CodigoValidacion = string.Empty;
					}
				}
			}
		}

		/// <summary>
		/// The "N" format yields 32 hex digits with no hyphens. The old password is cleared,
		/// because it belonged to the previous ID, and the encrypted form of the new ID is handed
		/// to businessLogic before the properties are persisted.
		/// </summary>
		private async Task AsignarNuevoIDDispositivo(IDictionary<string, object> appProps)
		{
			string newUsername = Guid.NewGuid().ToString("N");
			appProps["fenvimexusr"] = newUsername;
			appProps["fenvimexpwd"] = null;
			businessLogic.GuardarIdDispositivoEncriptado(newUsername);
			await Application.Current.SavePropertiesAsync();
		}
	}
}
