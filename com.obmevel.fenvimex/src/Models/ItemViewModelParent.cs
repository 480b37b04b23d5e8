/*
 * Base view model that gives derived screens a shared business-logic object, property-change
 * notification and a family of ExecuteFunction wrappers around server calls. Each wrapper reads
 * the session user and permission mask from Application.Current.Properties and gets the password
 * through ObtenerPasswordSesion. It then runs the call and turns network failures into
 * GlobalConstants result codes. On an "unauthorized" failure it logs in again with
 * SendLoginRequest and runs the call once more, unless the permission mask changed.
 * ExecuteFunctionLogin stores the session after a first login, and ClearUsernameCredentials wipes
 * it together with the local database tables. ObtenerPropiedadesCondominio reads the cached
 * fraccionamiento and PropiedadesTableDB rows and, once their refresh time has passed, starts a
 * background refresh that a static flag limits to one at a time.
 */
using com.obmevel.SharedElementsNetCore.Containers;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using System.Threading.Tasks;
using Xamarin.Essentials;
using System.Collections.Generic;
using com.obmevel.fenvimex.DB;
using System.Linq;
using com.obmevel.fenvimex.Common;
using com.obmevel.fenvimex.Containers.DB;
using System.Net.Http;
using com.obmevel.fenvimex.Network;
using com.obmevel.fenvimex.Containers;
using com.obmevel.SharedElementsNetCore.Global;

namespace com.obmevel.fenvimex.Models
{
    /// <summary>
    /// Derived view models inherit businessLogic, which is set at construction. Every static member
    /// below is shared across all instances, so a value written through one view model is seen by
    /// all the others for the life of the process.
    /// </summary>
    public class ItemViewModelParent: INotifyPropertyChanged
    {
		/// <summary>
		/// This is a public delegate field, not an event, so a plain assignment from outside
		/// replaces every handler instead of adding one. ExecuteFunction invokes it after a
		/// re-login brings a different permission mask. It passes the mask held before the change,
		/// not the new one.
		/// </summary>
		public EventHandler<ulong> CambioPermisos;

		/// <summary>
		/// Set once in the constructor from the App instance. Every server call, log entry and
		/// CheckServerName test in this class goes through this object.
		/// </summary>
		protected Logic.BusinessLogic businessLogic;
		/// <summary>
		/// Static, so a single dictionary is shared by every view model in the process instead of
		/// one per instance.
		/// </summary>
		protected static Dictionary<string, IResultadoInfoBase> DicInformacionQR = new Dictionary<string, IResultadoInfoBase>();
		/// <summary>
		/// Static property over regBit, shared by all instances. The setter writes only when the
		/// reference differs, so assigning the same container again changes nothing.
		/// </summary>
		protected static RegistrosBitacoraContainer RegistroBitacora
		{ 
			get
            {
				return regBit; 
			} 
			set
            {
				if(regBit != value)
                {
					regBit = value;
                }
            }
		}
		/// <summary>
		/// Shared across all instances and guards ActualizarValoresFraccionamiento (1 while a refresh
		/// runs).
		/// </summary>
		private static int flagRefreshingProps = 0;
		
		/// <summary>
		/// Backing field for RegistroBitacora. It holds null until some caller assigns a container.
		/// </summary>
		private static RegistrosBitacoraContainer regBit = null;

		/// <summary>
		/// Static flag over refreshBitacora that starts as true. Like the other static properties
		/// here, it writes only when the value actually changes.
		/// </summary>
		protected static bool RefreshBitacora 
		{
			get => refreshBitacora;
			set
            {
                if (refreshBitacora != value)
                {
					refreshBitacora = value;
                }
            }
		}
		private static bool refreshBitacora = true;
		/// <summary>
		/// Static time over refreshBitacoraTime. It starts at DateTime.MinValue, which is earlier
		/// than any other DateTime value, until a caller sets it.
		/// </summary>
		protected static DateTime RefreshBitacoraTime 
		{
			get => refreshBitacoraTime;
			set
			{
				if (refreshBitacoraTime != value)
				{
					refreshBitacoraTime = value;
				}
			}
		}
		private static DateTime refreshBitacoraTime = DateTime.MinValue;


		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// The CallerMemberName attribute fills propertyName with the name of the calling member,
		/// so a property setter can call OnPropertyChanged() with no argument. With no subscriber
		/// attached, the null-conditional invoke does nothing.
		/// </summary>
		protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		
		/// <summary>
		/// Application.Current must already be the App instance. A different Application type makes
		/// the cast throw, and a null Current makes the GetBusinessLogic call throw, so view models
		/// can only be built after the app object exists.
		/// </summary>
		public ItemViewModelParent()
		{
			businessLogic = ((App)Application.Current).GetBusinessLogic();
		}
		
		/// <summary>
		/// Returns the session password, looking first in SecureStorage under fenvimexpwd and then
		/// in the given properties dictionary. A value found only in properties is moved: it is
		/// written to SecureStorage, removed from properties, and the properties are saved. Storage
		/// failures are caught here and never reach the caller. The result is null when neither
		/// store holds a non-empty value.
		/// </summary>
		internal static async Task<string> ObtenerPasswordSesion(IDictionary<string, object> properties)
		{
			string password = null;
			try
			{
				// A failure here leaves password null, so the properties fallback below still runs
				// instead of the method ending early.
				password = await SecureStorage.GetAsync("fenvimexpwd");
			}
			catch (Exception)
			{
			}

			if (string.IsNullOrEmpty(password) && properties != null && properties.ContainsKey("fenvimexpwd"))
			{
				// The as cast yields null for a non-string value instead of throwing, and a null
				// or empty value skips the move into SecureStorage.
				password = properties["fenvimexpwd"] as string;
				if (!string.IsNullOrEmpty(password))
				{
					// The copy to SecureStorage comes before the removal from properties. If
					// SetAsync throws, the plain value stays in properties and is tried again on
					// the next call. The password already read is returned either way.
					try
					{
						await SecureStorage.SetAsync("fenvimexpwd", password);
						properties.Remove("fenvimexpwd");
						await Application.Current.SavePropertiesAsync();
					}
					catch (Exception)
					{
					}
				}
			}

			return password;
		}

		/// <summary>
		/// Acts only when the current Shell is an AppShell. Otherwise, including when Shell.Current
		/// is null, the call does nothing.
		/// </summary>
		public void ChangeShellOptions()
        {
			if (Shell.Current is AppShell shell)
			{
				shell.ModificarOpcionesShell();
			}
		}

		/// <summary>
		/// Logs out locally. It clears and saves the app properties, then removes the SecureStorage
		/// password and runs the four FenviMexDB table deletions in order.
		/// </summary>
		public async Task ClearUsernameCredentials()        
		{                                                   
			businessLogic.LogEvent("ClearUsernameCredentials");
			// The properties step sits outside the try below. A failure of SavePropertiesAsync
			// therefore reaches the caller, and the SecureStorage and table steps do not run.
			var prop = Xamarin.Forms.Application.Current.Properties;
			if (prop != null)                            
			{                                            
				// Clear removes every key, not only the session ones. This includes
				// fenvimextabla and the permission mask.
				prop.Clear();                            
				await Xamarin.Forms.Application.Current.SavePropertiesAsync();           
			}                                            

			// Steps run in order and stop at the first exception; for example, a failure in
			// DeleteTablePropiedades leaves the fraccionamiento and base-date tables untouched.
			// The exception is only logged with its message, never rethrown.
			try                                          
			{                                            
				// The password is removed before any table is touched, so a later failure in the
				// deletions still leaves no stored password.
				SecureStorage.Remove("fenvimexpwd");
				var db = await FenviMexDB.Instance;    
				await db.BorrarTodosRegistrosGuardias();    
				await db.DeleteTablePropiedades();    
				await db.DeleteTableFraccionamientos();    
				await db.DeleteTableFechasBase();
			}                                            
			catch (Exception ex)                         
			{                                            
				Dictionary<string, string> logData = new Dictionary<string, string>();	
				logData.Add("mensaje", ex.Message ?? string.Empty);	
				businessLogic.LogEvent("Exception_ClearUsernameCredentials", logData);	
			}                                            
		}                                                

		#region ObtenerPropiedadesCondominio
		/// <summary>
		/// Returns the cached fraccionamiento list in InternalObject1 and its PropiedadesTableDB
		/// rows in InternalObject2. Both stay null unless the database holds exactly one
		/// fraccionamiento with a non-empty ClaveFraccionamiento.
		/// </summary>
		public async Task<Tuplos<List<FraccionamientosTableDB>, List<PropiedadesTableDB>>> ObtenerPropiedadesCondominio()
		{
			Tuplos<List<FraccionamientosTableDB>, List<PropiedadesTableDB>> resp = new Tuplos<List<FraccionamientosTableDB>, List<PropiedadesTableDB>>() { InternalObject1 = null, InternalObject2 = null };
			var db = await FenviMexDB.Instance;

			var fraccs = await db.ObtenerFraccionamientosCondominio();

			// Count must be exactly 1. A null list, an empty list or, for example, three rows all
			// return resp with both slots null rather than picking one row.
			if (fraccs == null || fraccs.Count != 1)
			{
				return resp;
			}

			// With Count equal to 1 this is the single row, but the row itself may still be null,
			// which the next check covers.
			var fracc = fraccs.FirstOrDefault();
			
			if (fracc == null || string.IsNullOrEmpty(fracc.ClaveFraccionamiento))
			{
				return resp;
			}

			// The PropiedadesTableDB rows are read with the key of that one row. The lists
			// returned are the cached data even when a refresh is due.
			var props = await db.ObtenerPropiedadesCondominio(fracc.ClaveFraccionamiento);
			resp.InternalObject1 = fraccs;
			resp.InternalObject2 = props;

			// The comparison is done in UTC. Example: a row refreshed at 09:30 UTC holds 10:30
			// UTC, so a call at 10:31 starts a refresh and a call at 10:00 does not. The refresh
			// runs on the thread pool and is not awaited, so this call returns the older cached
			// lists and only later calls see the updated rows.
			if (fracc.RefreshUTCTime < DateTime.UtcNow)
			{
				_ = Task.Run(() => ActualizarValoresFraccionamiento(fracc));
			}

			return resp;
		}
		#endregion
		#region ActualizarValoresFraccionamiento
		/// <summary>
		/// Brings the cached row and its PropiedadesTableDB rows up to date from the server. In
		/// every handled outcome it pushes RefreshUTCTime one hour past now, so
		/// ObtenerPropiedadesCondominio starts no new refresh for that hour.
		/// </summary>
		private async Task ActualizarValoresFraccionamiento(FraccionamientosTableDB fracc)
        {
			var db = await FenviMexDB.Instance;

			//Realizamos las operaciones en una sola block
			// flagRefreshingProps is static and is tested and set in one step, so one refresh runs
			// at a time across all view models. A call that finds it set does nothing and leaves
			// RefreshUTCTime unchanged.
			if (System.Threading.Interlocked.Exchange(ref flagRefreshingProps, 1) == 0)
			{
				// The finally below clears the flag on every path, including after the catch, so a
				// failed refresh never blocks later ones.
				try
				{
					//Aquí vamos a ver si existe Internet, en caso de que existe
					//ordenamos al sistema que pida los efectivamente los valores actuales de la propiedad
					if (CheckNetwork() == 0)
					{
						// The server call goes through the one-argument ExecuteFunction, so an
						// unauthorized failure here triggers the same re-login and single retry as
						// any screen call. CheckNetwork has already required both device Internet
						// access and a 0 from CheckServerName.
						var resp = await ExecuteFunction(businessLogic.GetListaResidentesPorFraccionamiento, fracc.ClaveFraccionamiento);

						// Res 0 counts as success, and the first element of ListaObjetos is taken
						// as the fraccionamiento to store. Any exception thrown while reading or
						// updating these rows falls to the catch below, which still moves the
						// refresh time.
						if (resp.Res == 0)
						{
							var listaFraccs = resp.InternalObject.ListaObjetos;
							var fraccionamiento = listaFraccs.FirstOrDefault();

							// The row is read again by the key the server returned, and that copy,
							// not the fracc argument, is the one written back. Only
							// NombreFraccionamiento and RefreshUTCTime are changed on it here.
							var control = await db.ObtenerFraccionamientoCondominio(fraccionamiento.ClaveFraccionamiento);
							control.NombreFraccionamiento = fraccionamiento.NombreFraccionamiento;
                            control.RefreshUTCTime = DateTime.UtcNow.AddHours(1);

							await db.ActualizarFraccionamiento(control);
							// Runs after the row update and hands the server's Propiedades list
							// for that key to the database layer as it came.
							await db.ActualizarPropiedades(fraccionamiento.ClaveFraccionamiento, fraccionamiento.Propiedades);
						}
						else
						{
							// A non-zero Res, such as a timeout code from ExecuteFunction, keeps
							// the cached data and only delays the next attempt by an hour.
							fracc.RefreshUTCTime = DateTime.UtcNow.AddHours(1);
							await db.ActualizarFraccionamiento(fracc);
						}
					}
					else
					{
						// With no Internet, or with CheckServerName failing, nothing is fetched.
						// The one-hour delay keeps ObtenerPropiedadesCondominio from starting a
						// new refresh on each call during that hour.
						fracc.RefreshUTCTime = DateTime.UtcNow.AddHours(1);
						await db.ActualizarFraccionamiento(fracc);
					}
				}
				catch (Exception)
				{
					// Uses the fracc argument as passed in, so this write stores the in-memory
					// copy that ObtenerPropiedadesCondominio read, with only its refresh time
					// changed.
					fracc.RefreshUTCTime = DateTime.UtcNow.AddHours(1);
					await db.ActualizarFraccionamiento(fracc);
				}
				finally
				{
					// A plain write of 0 releases the guard that Interlocked.Exchange took above,
					// letting the next due refresh in.
					flagRefreshingProps = 0;
				}
			}
		}
		#endregion
		#region CheckNetwork
		/// <summary>
		/// Returns 0 only when Xamarin.Essentials reports full Internet access and
		/// businessLogic.CheckServerName returns 0. Both failures give the same
		/// NO_INTERNET_DETECTED code, so a caller cannot tell a device without network from a
		/// failed server-name check. ConstrainedInternet also counts as no Internet, since only
		/// NetworkAccess.Internet passes.
		/// </summary>
		public int CheckNetwork()
        {
			var current = Connectivity.NetworkAccess;
			if (current != NetworkAccess.Internet)
			{
				return GlobalConstants.NO_INTERNET_DETECTED;
			}

			// CheckServerName is called synchronously, so the caller of CheckNetwork waits for it
			// to finish.
			var respServerName = businessLogic.CheckServerName();
			if (respServerName != 0)
			{
				return GlobalConstants.NO_INTERNET_DETECTED;
			}

				return 0;
		}
		#endregion

		#region ExecuteFunction - Métodos que verifican que el internet exista y tenga conexión con nuestro servidor, en caso que no tengan que puedan
		/// <summary>
		/// Runs a server call with no arguments and maps its failures to result codes. Network,
		/// timeout and cancellation failures return a code at once. Any other exception whose
		/// message contains "unauthorized", when a username and password are stored, leads to one
		/// SendLoginRequest and one more run of func. Every remaining exception becomes
		/// GENERAL_ERROR. The overloads below repeat this flow with more arguments passed through
		/// to func.
		/// </summary>
		public async Task<GeneralResult<T>> ExecuteFunction<T>(Func<Task<GeneralResult<T>>> func) where T : class
		{
			#region variables Iniciales
			Exception lastException = null;
			string username = null;
			string password = null;
			string claveFracc = null;
			// 0 stands for "no mask stored", and the re-login branch below skips the permission
			// comparison in that case.
			ulong permisosPantallas = 0;
			// If func itself returns null, this stays null and is passed to the caller unchanged.
			var result = default(GeneralResult<T>);
			#endregion
			#region Datos de sesión

			var properties = Application.Current.Properties;

			// Both casts expect the exact stored types. A non-string username, or a mask that is
			// not a boxed ulong, makes the cast throw here, before the try, so the exception
			// reaches the caller.
			if (properties != null)
			{
				if (properties.ContainsKey("fenvimexusr"))
					username = (string)properties["fenvimexusr"];

				// This plain value is replaced inside the try below by the result of
				// ObtenerPasswordSesion. That method checks SecureStorage first and moves any
				// value found here into it.
				if (properties.ContainsKey("fenvimexpwd"))
					password = (string)properties["fenvimexpwd"];

				if (properties.ContainsKey("fenvimexPermisosPantallas"))
					permisosPantallas = (ulong)properties["fenvimexPermisosPantallas"];
			}
			#endregion

			try
			{
				// The password is read before func runs so that it is ready for the re-login path.
				// func itself receives no credentials from this method.
				password = await ObtenerPasswordSesion(properties);
				//Primera intercepción del método
				result = await func();
			}
			catch (HttpRequestException ex)
			{
				// The message text decides the code. Example: "Network is unreachable" lower-cased
				// contains both words and gives NO_INTERNET_DETECTED. A message with "timed out"
				// is logged and gives SERVER_CONNECTION_TIMEOUT, and any other
				// HttpRequestException is logged as a failed connection.
				if (ex.Message.ToLower().Contains("network") && ex.Message.ToLower().Contains("unreachable"))
				{
					result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.NO_INTERNET_DETECTED };
					return result;
				}
				else if (ex.Message.ToLower().Contains("timed out"))
				{
					businessLogic.LogEvent("Conexion_servidor_TimedOut");
					result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
					return result;
				}

				businessLogic.LogEvent("Conexion_fallida_servidor");
				result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_FAILURE };
				return result;
			}
			catch (TaskCanceledException ex2)
			{
				// Unlike the HttpRequestException branch, this one does not return. result is set,
				// lastException stays null, and the method reaches the final return with the
				// timeout code, so a cancellation never triggers a re-login.
				businessLogic.LogEvent("TaskCanceledException_conexion_servidor");
				result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
			}
			catch (TimeoutException ex3)
			{
				// TimeoutException takes the same path: the timeout code is returned at the end
				// and there is no re-login attempt.
				businessLogic.LogEvent("TimeoutException_conexion_servidor");
				result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
			}
			catch (Exception ex4)
			{
				// Only exceptions not matched above reach this catch, and only they can lead to a
				// re-login. This includes a MobileServiceInvalidOperationException thrown by the
				// first run.
				lastException = ex4;
			}

			#region Segunda intercepción de llamada
			// The second pass runs only when the general catch captured an exception. A successful
			// func leaves lastException null, and its result is returned at the end.
			if (lastException != null)
			{
				var ex = lastException;
				// A re-login needs a non-empty message containing "unauthorized" in any letter
				// case, plus a non-empty stored username and password. For example, a message
				// ending in "(Unauthorized)" qualifies when both credentials exist. The same
				// message without a stored username gives GENERAL_ERROR.
				if (!string.IsNullOrEmpty(ex.Message) &&
					ex.Message.ToLower().Contains("unauthorized") &&
					!string.IsNullOrEmpty(username) &&
					!string.IsNullOrEmpty(password))
				{
					try
					{
						LoginRequestFirstTimeContainer logResp = null;

						if (string.IsNullOrEmpty(claveFracc))
						{
							logResp = await businessLogic.SendLoginRequest(username, password);
						}
						else
						{
							logResp = await businessLogic.SendLoginRequest(username, password);
						}


						// Code 0 is a successful login. A null logResp or ServiceResp throws here
						// and ends in the last catch as GENERAL_ERROR. With no authentication
						// token, func is retried at once and the permission comparison is skipped.
						if (logResp.ServiceResp.Code == 0)
						{
							if (logResp.ServiceResp.MobileServiceAuthenticationToken == null)
							{
								result = await func();
								return result;
							}

							//No hará nada, aquí, solo regresa. Algunas llamadas explícitas tendrán que desechar su información y regresar error de cambio de permisos.

							if (permisosPantallas != 0 && permisosPantallas != logResp.PermisosPantallas)
							{
								// This point is reached only when a mask was stored before, and 0
								// counts as none stored. The server must also have returned a
								// different mask. The new mask is saved first, so later reads of
								// fenvimexPermisosPantallas see it.
								if (properties != null)
								{
									properties["fenvimexPermisosPantallas"] = logResp.PermisosPantallas;
									await Application.Current.SavePropertiesAsync();
								}

								ChangeShellOptions();
								CambioPermisos?.Invoke(this, permisosPantallas);
								// On a permission change func is not run again, and the call ends
								// with -1 (GENERAL_ERROR), as any other failed re-login.
								result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.GENERAL_ERROR };
								return result;
							}

							// The mask is unchanged, or none was stored before. func runs a second
							// time under the new login, and any exception from that run is mapped
							// by the catches below.
							result = await func();
							return result;

						}
						else
						{
							// A failed login with a non-zero Code still runs func again. If that
							// run throws, the catches below map the exception like any other
							// failure on this path.
							result = await func();
							return result;
						}
					}
					catch (MobileServiceInvalidOperationException ex2)
					{
						// The retry path tells a refused device apart here: an HTTP 401 response
						// gives DEVICE_IS_NO_LONGER_AUTHORIZED, and any other status or a missing
						// Response gives SERVER_CANNOT_CALL_REST_FUNCTION. These exceptions can
						// come from SendLoginRequest or from the second func run.
						if (ex2.Response != null && ex2.Response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
						{
							result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.DEVICE_IS_NO_LONGER_AUTHORIZED };
							return result;
						}

						result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CANNOT_CALL_REST_FUNCTION };
						return result;
					}
					catch (HttpRequestException ex3)
					{
						// Applies the same message tests as the first pass, this time to failures
						// of the login request or of the retried call.
						if (ex3.Message.ToLower().Contains("network") && ex3.Message.ToLower().Contains("unreachable"))
						{
							result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.NO_INTERNET_DETECTED };
							return result;
						}
						else if (ex3.Message.ToLower().Contains("timed out"))
						{
							businessLogic.LogEvent("Conexion_servidor_TimedOut");
							result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
							return result;
						}

						businessLogic.LogEvent("Conexion_fallida_servidor");
						result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_FAILURE };
						return result;
					}
					catch (TaskCanceledException ex4)
					{
						// Here the cancellation returns at once, while in the first pass it fell
						// through to the final return.
						businessLogic.LogEvent("TaskCanceledException_conexion_servidor");
						result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
						return result;
					}
					catch (TimeoutException ex5)
					{
						businessLogic.LogEvent("TimeoutException_conexion_servidor");
						result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
						return result;
					}
					catch (Exception ex3)
					{
						// Everything else, including a null login response, is logged with its
						// message under the key "mensaje" and ends as GENERAL_ERROR.
						Dictionary<string, string> logData = new Dictionary<string, string>();
						logData.Add("mensaje", ex3.Message ?? string.Empty);
						businessLogic.LogEvent("Exception_conexion_servidor", logData);
						result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.GENERAL_ERROR };
						return result;
					}
				}
				else
				{
					// An exception that is not an authorization failure, or an authorization
					// failure with no stored credentials, ends as GENERAL_ERROR without being
					// logged, and func is not run again.
					result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.GENERAL_ERROR };
					return result;
				}
			}
			#endregion

			// Reached after a successful first run, or after the cancellation and timeout catches
			// of the first pass.
			return result;
		}
		/// <summary>
		/// One-argument form of the flow above. arg1 is passed to func on the first run and again
		/// on any retry, so the same value is sent twice when a re-login happens.
		/// ActualizarValoresFraccionamiento uses this form.
		/// </summary>
		public async Task<GeneralResult<T>> ExecuteFunction<T, TParam>(Func<TParam, Task<GeneralResult<T>>> func, TParam arg1) where T : class
		{
			#region variables Iniciales
			Exception lastException = null;
			string username = null;
			string password = null;
			string claveFracc = null;
			ulong permisosPantallas = 0;
			var result = default(GeneralResult<T>);
			#endregion
			#region Datos de sesión

			// Session values are read again on every call, so a login saved by
			// ExecuteFunctionLogin between two calls is picked up by the second one.
			var properties = Application.Current.Properties;

			if (properties != null)
			{
				if (properties.ContainsKey("fenvimexusr"))
					username = (string)properties["fenvimexusr"];

				if (properties.ContainsKey("fenvimexpwd"))
					password = (string)properties["fenvimexpwd"];

				// The mask read here is the one compared with the server's mask if this call ends
				// up logging in again.
				if (properties.ContainsKey("fenvimexPermisosPantallas"))
					permisosPantallas = (ulong)properties["fenvimexPermisosPantallas"];
			}
			#endregion

			try
			{
				password = await ObtenerPasswordSesion(properties);
				//Primera intercepción del método
				result = await func(arg1);
			}
			catch (HttpRequestException ex)
			{
				if (ex.Message.ToLower().Contains("network") && ex.Message.ToLower().Contains("unreachable"))
				{
					result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.NO_INTERNET_DETECTED };
					return result;
				}
				else if (ex.Message.ToLower().Contains("timed out"))
				{
					businessLogic.LogEvent("Conexion_servidor_TimedOut");
					result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
					return result;
				}

				businessLogic.LogEvent("Conexion_fallida_servidor");
				result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_FAILURE };
				return result;
			}
			catch (TaskCanceledException ex2)
			{
				businessLogic.LogEvent("TaskCanceledException_conexion_servidor");
				// Falls through to the final return with the timeout code, and no re-login is
				// attempted.
				result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
			}
			catch (TimeoutException ex3)
			{
				businessLogic.LogEvent("TimeoutException_conexion_servidor");
				result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
			}
			catch (Exception ex4)
			{
				lastException = ex4;
			}

			#region Segunda intercepción de llamada
			if (lastException != null)
			{
				var ex = lastException;
				// A re-login needs both credentials. After ClearUsernameCredentials has emptied
				// the properties and SecureStorage, an unauthorized failure ends as GENERAL_ERROR
				// instead of a login attempt.
				if (!string.IsNullOrEmpty(ex.Message) &&
					ex.Message.ToLower().Contains("unauthorized") &&
					!string.IsNullOrEmpty(username) &&
					!string.IsNullOrEmpty(password))
				{
					try
					{
						LoginRequestFirstTimeContainer logResp = null;

						if (string.IsNullOrEmpty(claveFracc))
						{
							logResp = await businessLogic.SendLoginRequest(username, password);
						}
						else
						{
							logResp = await businessLogic.SendLoginRequest(username, password);
						}


						if (logResp.ServiceResp.Code == 0)
						{
							if (logResp.ServiceResp.MobileServiceAuthenticationToken == null)
							{
								// A successful login without a token retries func with the same
								// arg1 and returns whatever that run produces.
								result = await func(arg1);
								return result;
							}

							//No hará nada, aquí, solo regresa. Algunas llamadas explícitas tendrán que desechar su información y regresar error de cambio de permisos.

							if (permisosPantallas != 0 && permisosPantallas != logResp.PermisosPantallas)
							{
								// Reached only when a mask was stored and the server sent a
								// different one. Example: stored 6 and server 7, so properties now
								// hold 7, handlers of CambioPermisos receive 6, and the caller
								// gets GENERAL_ERROR with no second func run.
								if (properties != null)
								{
									properties["fenvimexPermisosPantallas"] = logResp.PermisosPantallas;
									await Application.Current.SavePropertiesAsync();
								}

								ChangeShellOptions();
								CambioPermisos?.Invoke(this, permisosPantallas);
								result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.GENERAL_ERROR };
								return result;
							}

							result = await func(arg1);
							return result;

						}
						else
						{
							result = await func(arg1);
							return result;
						}
					}
					catch (MobileServiceInvalidOperationException ex2)
					{
						// A 401 status from the mobile service gives
						// DEVICE_IS_NO_LONGER_AUTHORIZED. Any other status, or a null Response,
						// gives SERVER_CANNOT_CALL_REST_FUNCTION.
						if (ex2.Response != null && ex2.Response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
						{
							result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.DEVICE_IS_NO_LONGER_AUTHORIZED };
							return result;
						}

						result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CANNOT_CALL_REST_FUNCTION };
						return result;
					}
					catch (HttpRequestException ex3)
					{
						if (ex3.Message.ToLower().Contains("network") && ex3.Message.ToLower().Contains("unreachable"))
						{
							result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.NO_INTERNET_DETECTED };
							return result;
						}
						else if (ex3.Message.ToLower().Contains("timed out"))
						{
							businessLogic.LogEvent("Conexion_servidor_TimedOut");
							result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
							return result;
						}

						businessLogic.LogEvent("Conexion_fallida_servidor");
						result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_FAILURE };
						return result;
					}
					catch (TaskCanceledException ex4)
					{
						businessLogic.LogEvent("TaskCanceledException_conexion_servidor");
						result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
						return result;
					}
					catch (TimeoutException ex5)
					{
						businessLogic.LogEvent("TimeoutException_conexion_servidor");
						result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
						return result;
					}
					catch (Exception ex3)
					{
						Dictionary<string, string> logData = new Dictionary<string, string>();
						logData.Add("mensaje", ex3.Message ?? string.Empty);
						businessLogic.LogEvent("Exception_conexion_servidor", logData);
						result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.GENERAL_ERROR };
						return result;
					}
				}
				else
				{
					// With no re-login, func is not run again and the details of the first
					// exception are dropped from the result.
					result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.GENERAL_ERROR };
					return result;
				}
			}
			#endregion

			return result;
		}
        /// <summary>
        /// Two-argument form of the same flow. arg1 and arg2 are passed in the same order on the
        /// first run and on any retry.
        /// </summary>
        public async Task<GeneralResult<T>> ExecuteFunction<T, TParam1, TParam2>(Func<TParam1, TParam2, Task<GeneralResult<T>>> func, TParam1 arg1, TParam2 arg2) where T : class
        {
            #region variables Iniciales
            Exception lastException = null;
            string username = null;
            string password = null;
            string claveFracc = null;
            ulong permisosPantallas = 0;
            var result = default(GeneralResult<T>);
            #endregion
            #region Datos de sesión

            // Application.Current must be set when this runs, since its Properties are read with
            // no null check on Current itself.
            var properties = Application.Current.Properties;

            if (properties != null)
            {
                if (properties.ContainsKey("fenvimexusr"))
                    username = (string)properties["fenvimexusr"];

                if (properties.ContainsKey("fenvimexpwd"))
                    password = (string)properties["fenvimexpwd"];

                if (properties.ContainsKey("fenvimexPermisosPantallas"))
                    permisosPantallas = (ulong)properties["fenvimexPermisosPantallas"];
            }
            #endregion

            try
            {
                // ObtenerPasswordSesion may move a password from properties into SecureStorage and
                // save the properties. Even a call that ends in failure can therefore change
                // stored state.
                password = await ObtenerPasswordSesion(properties);
                //Primera intercepción del método
                result = await func(arg1, arg2);
            }
            catch (HttpRequestException ex)
            {
                if (ex.Message.ToLower().Contains("network") && ex.Message.ToLower().Contains("unreachable"))
                {
                    result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.NO_INTERNET_DETECTED };
                    return result;
                }
                else if (ex.Message.ToLower().Contains("timed out"))
                {
					businessLogic.LogEvent("Conexion_servidor_TimedOut");
                    result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
                    return result;
                }

                businessLogic.LogEvent("Conexion_fallida_servidor");
                result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_FAILURE };
                return result;
            }
            catch (TaskCanceledException ex2)
            {
                businessLogic.LogEvent("TaskCanceledException_conexion_servidor");
                // A cancellation, such as an HttpClient timeout surfacing as
                // TaskCanceledException, maps to the same timeout code as TimeoutException.
                result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
            }
            catch (TimeoutException ex3)
            {
                businessLogic.LogEvent("TimeoutException_conexion_servidor");
                result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
            }
            catch (Exception ex4)
            {
                lastException = ex4;
            }

            #region Segunda intercepción de llamada
            if (lastException != null)
            {
                var ex = lastException;
                // Letter case does not matter: the message is lower-cased before the search, so
                // "Unauthorized" and "UNAUTHORIZED" both match.
                if (!string.IsNullOrEmpty(ex.Message) &&
                    ex.Message.ToLower().Contains("unauthorized") &&
                    !string.IsNullOrEmpty(username) &&
                    !string.IsNullOrEmpty(password))
                {
                    try
                    {
                        LoginRequestFirstTimeContainer logResp = null;

                        if (string.IsNullOrEmpty(claveFracc))
                        {
                            logResp = await businessLogic.SendLoginRequest(username, password);
                        }
                        else
                        {
                            logResp = await businessLogic.SendLoginRequest(username, password);
                        }


                        // A non-zero Code still leads to a retry in the else branch below, and no
                        // stored value is updated.
                        if (logResp.ServiceResp.Code == 0)
                        {
                            if (logResp.ServiceResp.MobileServiceAuthenticationToken == null)
                            {
								result = await func(arg1, arg2);
                                return result;
                            }

                            //No hará nada, aquí, solo regresa. Algunas llamadas explícitas tendrán que desechar su información y regresar error de cambio de permisos.

                            if (permisosPantallas != 0 && permisosPantallas != logResp.PermisosPantallas)
                            {
                                if (properties != null)
                                {
                                    properties["fenvimexPermisosPantallas"] = logResp.PermisosPantallas;
                                    await Application.Current.SavePropertiesAsync();
                                }

                                ChangeShellOptions();
                                // The event fires after the shell change and only when a handler
                                // is attached. The caller still receives GENERAL_ERROR either way.
                                CambioPermisos?.Invoke(this, permisosPantallas);
                                result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.GENERAL_ERROR };
                                return result;
                            }

                            result = await func(arg1, arg2);
                            return result;

                        }
                        else
                        {
							result = await func(arg1, arg2);
                            return result;
                        }
                    }
                    catch (MobileServiceInvalidOperationException ex2)
                    {
                        if (ex2.Response != null && ex2.Response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.DEVICE_IS_NO_LONGER_AUTHORIZED };
                            return result;
                        }

                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CANNOT_CALL_REST_FUNCTION };
                        return result;
                    }
                    catch (HttpRequestException ex3)
                    {
                        if (ex3.Message.ToLower().Contains("network") && ex3.Message.ToLower().Contains("unreachable"))
                        {
							result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.NO_INTERNET_DETECTED };
                            return result;
                        }
                        else if (ex3.Message.ToLower().Contains("timed out"))
                        {
							businessLogic.LogEvent("Conexion_servidor_TimedOut");
							result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
                            return result;
                        }

                        // Logged as a failed connection because the message named neither an
                        // unreachable network nor a timeout.
                        businessLogic.LogEvent("Conexion_fallida_servidor");
                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_FAILURE };
                        return result;
                    }
                    catch (TaskCanceledException ex4)
                    {
                        businessLogic.LogEvent("TaskCanceledException_conexion_servidor");
                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
                        return result;
                    }
                    catch (TimeoutException ex5)
                    {
                        businessLogic.LogEvent("TimeoutException_conexion_servidor");
                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
                        return result;
                    }
                    catch (Exception ex3)
                    {
                        Dictionary<string, string> logData = new Dictionary<string, string>();	
                        logData.Add("mensaje", ex3.Message ?? string.Empty);	
                        businessLogic.LogEvent("Exception_conexion_servidor", logData);

                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.GENERAL_ERROR };
                        return result;
                    }
                }
                else
                {
                    result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.GENERAL_ERROR };
                    return result;
                }
            }
            #endregion

            return result;
        }
        /// <summary>
        /// Four-argument form of the same flow. The four values are forwarded to func unchanged on
        /// both runs.
        /// </summary>
        public async Task<GeneralResult<T>> ExecuteFunction<T, TParam1, TParam2, TParam3, TParam4>(Func<TParam1, TParam2, TParam3, TParam4, Task<GeneralResult<T>>> func, TParam1 arg1, TParam2 arg2, TParam3 arg3, TParam4 arg4) where T : class
        {
            #region variables Iniciales
            Exception lastException = null;
            string username = null;
            string password = null;
            string claveFracc = null;
            ulong permisosPantallas = 0;
            var result = default(GeneralResult<T>);
            #endregion
            #region Datos de sesión

            // The mask entry of this same dictionary may be rewritten below, so later reads of it
            // see the new value even before the save completes.
            var properties = Application.Current.Properties;

            if (properties != null)
            {
                if (properties.ContainsKey("fenvimexusr"))
                    username = (string)properties["fenvimexusr"];

                if (properties.ContainsKey("fenvimexpwd"))
                    password = (string)properties["fenvimexpwd"];

                if (properties.ContainsKey("fenvimexPermisosPantallas"))
                    permisosPantallas = (ulong)properties["fenvimexPermisosPantallas"];
            }
            #endregion

            try
            {
                password = await ObtenerPasswordSesion(properties);
                //Primera intercepción del método
                result = await func(arg1, arg2, arg3, arg4);
            }
            catch (HttpRequestException ex)
            {
                // Each test lower-cases the message again. "network" and "unreachable" must both
                // appear, in any order.
                if (ex.Message.ToLower().Contains("network") && ex.Message.ToLower().Contains("unreachable"))
                {
                    result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.NO_INTERNET_DETECTED };
                    return result;
                }
                else if (ex.Message.ToLower().Contains("timed out"))
                {
					businessLogic.LogEvent("Conexion_servidor_TimedOut");
                    result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
                    return result;
                }

                businessLogic.LogEvent("Conexion_fallida_servidor");
                result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_FAILURE };
                return result;
            }
            catch (TaskCanceledException ex2)
            {
                businessLogic.LogEvent("TaskCanceledException_conexion_servidor");
                result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
            }
            catch (TimeoutException ex3)
            {
                businessLogic.LogEvent("TimeoutException_conexion_servidor");
                result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
            }
            catch (Exception ex4)
            {
                lastException = ex4;
            }

            #region Segunda intercepción de llamada
            if (lastException != null)
            {
                var ex = lastException;
                // Credentials are checked only for being non-empty. Whether they are still
                // accepted is learned from SendLoginRequest.
                if (!string.IsNullOrEmpty(ex.Message) &&
                    ex.Message.ToLower().Contains("unauthorized") &&
                    !string.IsNullOrEmpty(username) &&
                    !string.IsNullOrEmpty(password))
                {
                    try
                    {
                        LoginRequestFirstTimeContainer logResp = null;

                        if (string.IsNullOrEmpty(claveFracc))
                        {
                            logResp = await businessLogic.SendLoginRequest(username, password);
                        }
                        else
                        {
                            logResp = await businessLogic.SendLoginRequest(username, password);
                        }


                        if (logResp.ServiceResp.Code == 0)
                        {
                            // With a zero Code, the mask comparison and the CambioPermisos event
                            // happen only when a token is present. A null token sends the call
                            // straight to the retry.
                            if (logResp.ServiceResp.MobileServiceAuthenticationToken == null)
                            {
								result = await func(arg1, arg2, arg3, arg4);
                                return result;
                            }

                            //No hará nada, aquí, solo regresa. Algunas llamadas explícitas tendrán que desechar su información y regresar error de cambio de permisos.

                            if (permisosPantallas != 0 && permisosPantallas != logResp.PermisosPantallas)
                            {
                                // properties is null only when Application.Current.Properties was
                                // null at the start. In that case the mask is not saved, but the
                                // shell change and the event still happen.
                                if (properties != null)
                                {
                                    properties["fenvimexPermisosPantallas"] = logResp.PermisosPantallas;
                                    await Application.Current.SavePropertiesAsync();
                                }

                                ChangeShellOptions();
                                CambioPermisos?.Invoke(this, permisosPantallas);
                                result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.GENERAL_ERROR };
                                return result;
                            }

                            result = await func(arg1, arg2, arg3, arg4);
                            return result;

                        }
                        else
                        {
							result = await func(arg1, arg2, arg3, arg4);
                            return result;
                        }
                    }
                    catch (MobileServiceInvalidOperationException ex2)
                    {
                        // The status check needs Response to be set. Without it, the exception
                        // counts as SERVER_CANNOT_CALL_REST_FUNCTION.
                        if (ex2.Response != null && ex2.Response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.DEVICE_IS_NO_LONGER_AUTHORIZED };
                            return result;
                        }

                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CANNOT_CALL_REST_FUNCTION };
                        return result;
                    }
                    catch (HttpRequestException ex3)
                    {
                        if (ex3.Message.ToLower().Contains("network") && ex3.Message.ToLower().Contains("unreachable"))
                        {
							result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.NO_INTERNET_DETECTED };
                            return result;
                        }
                        else if (ex3.Message.ToLower().Contains("timed out"))
                        {
							businessLogic.LogEvent("Conexion_servidor_TimedOut");
							result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
                            return result;
                        }

                        businessLogic.LogEvent("Conexion_fallida_servidor");
                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_FAILURE };
                        return result;
                    }
                    catch (TaskCanceledException ex4)
                    {
                        businessLogic.LogEvent("TaskCanceledException_conexion_servidor");
                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
                        return result;
                    }
                    catch (TimeoutException ex5)
                    {
                        businessLogic.LogEvent("TimeoutException_conexion_servidor");
                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
                        return result;
                    }
                    catch (Exception ex3)
                    {
                        // The log entry carries only the message. An exception whose Message is
                        // null is logged with an empty string instead.
                        Dictionary<string, string> logData = new Dictionary<string, string>();	
                        logData.Add("mensaje", ex3.Message ?? string.Empty);	
                        businessLogic.LogEvent("Exception_conexion_servidor", logData);

                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.GENERAL_ERROR };
                        return result;
                    }
                }
                else
                {
                    result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.GENERAL_ERROR };
                    return result;
                }
            }
            #endregion

            return result;
        }
        /// <summary>
        /// Five-argument form of the same flow. func receives arg1 to arg5 in order on each run.
        /// </summary>
        public async Task<GeneralResult<T>> ExecuteFunction<T, TParam1, TParam2, TParam3, TParam4, TParam5>(Func<TParam1, TParam2, TParam3, TParam4, TParam5, Task<GeneralResult<T>>> func, TParam1 arg1, TParam2 arg2, TParam3 arg3, TParam4 arg4, TParam5 arg5) where T : class
        {
            #region variables Iniciales
            Exception lastException = null;
            string username = null;
            string password = null;
            string claveFracc = null;
            ulong permisosPantallas = 0;
            var result = default(GeneralResult<T>);
            #endregion
            #region Datos de sesión

            var properties = Application.Current.Properties;

            if (properties != null)
            {
                if (properties.ContainsKey("fenvimexusr"))
                    username = (string)properties["fenvimexusr"];

                if (properties.ContainsKey("fenvimexpwd"))
                    password = (string)properties["fenvimexpwd"];

                if (properties.ContainsKey("fenvimexPermisosPantallas"))
                    permisosPantallas = (ulong)properties["fenvimexPermisosPantallas"];
            }
            #endregion

            try
            {
                // The password lookup runs before func on every call, so each server call also
                // reads SecureStorage.
                password = await ObtenerPasswordSesion(properties);
                //Primera intercepción del método
                result = await func(arg1, arg2, arg3, arg4, arg5);
            }
            catch (HttpRequestException ex)
            {
                if (ex.Message.ToLower().Contains("network") && ex.Message.ToLower().Contains("unreachable"))
                {
                    // InternalObject is default, which is null because T is a class. Callers must
                    // check Res before reading InternalObject.
                    result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.NO_INTERNET_DETECTED };
                    return result;
                }
                else if (ex.Message.ToLower().Contains("timed out"))
                {
					businessLogic.LogEvent("Conexion_servidor_TimedOut");
                    result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
                    return result;
                }

                businessLogic.LogEvent("Conexion_fallida_servidor");
                result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_FAILURE };
                return result;
            }
            catch (TaskCanceledException ex2)
            {
                businessLogic.LogEvent("TaskCanceledException_conexion_servidor");
                result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
            }
            catch (TimeoutException ex3)
            {
                businessLogic.LogEvent("TimeoutException_conexion_servidor");
                result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
            }
            catch (Exception ex4)
            {
                lastException = ex4;
            }

            #region Segunda intercepción de llamada
            if (lastException != null)
            {
                var ex = lastException;
                if (!string.IsNullOrEmpty(ex.Message) &&
                    ex.Message.ToLower().Contains("unauthorized") &&
                    !string.IsNullOrEmpty(username) &&
                    !string.IsNullOrEmpty(password))
                {
                    try
                    {
                        LoginRequestFirstTimeContainer logResp = null;

                        if (string.IsNullOrEmpty(claveFracc))
                        {
                            logResp = await businessLogic.SendLoginRequest(username, password);
                        }
                        else
                        {
                            logResp = await businessLogic.SendLoginRequest(username, password);
                        }


                        // Example of the retry path: the first run fails with "(Unauthorized)" in
                        // its message, and SendLoginRequest returns Code 0 with a token and the
                        // same mask. func then runs again, and its result is returned as is,
                        // success or not.
                        if (logResp.ServiceResp.Code == 0)
                        {
                            if (logResp.ServiceResp.MobileServiceAuthenticationToken == null)
                            {
								result = await func(arg1, arg2, arg3, arg4, arg5);
                                return result;
                            }

                            //No hará nada, aquí, solo regresa. Algunas llamadas explícitas tendrán que desechar su información y regresar error de cambio de permisos.

                            if (permisosPantallas != 0 && permisosPantallas != logResp.PermisosPantallas)
                            {
                                if (properties != null)
                                {
                                    properties["fenvimexPermisosPantallas"] = logResp.PermisosPantallas;
                                    await Application.Current.SavePropertiesAsync();
                                }

                                ChangeShellOptions();
                                CambioPermisos?.Invoke(this, permisosPantallas);
                                result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.GENERAL_ERROR };
                                return result;
                            }

                            result = await func(arg1, arg2, arg3, arg4, arg5);
                            return result;

                        }
                        else
                        {
							// A rejected login still retries func once. The caller sees either
							// that run's result or the code its exception maps to below.
							result = await func(arg1, arg2, arg3, arg4, arg5);
                            return result;
                        }
                    }
                    catch (MobileServiceInvalidOperationException ex2)
                    {
                        // Same 401 test as in the other forms. It applies whether the login or the
                        // retried call threw.
                        if (ex2.Response != null && ex2.Response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.DEVICE_IS_NO_LONGER_AUTHORIZED };
                            return result;
                        }

                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CANNOT_CALL_REST_FUNCTION };
                        return result;
                    }
                    catch (HttpRequestException ex3)
                    {
                        if (ex3.Message.ToLower().Contains("network") && ex3.Message.ToLower().Contains("unreachable"))
                        {
							result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.NO_INTERNET_DETECTED };
                            return result;
                        }
                        else if (ex3.Message.ToLower().Contains("timed out"))
                        {
							businessLogic.LogEvent("Conexion_servidor_TimedOut");
							result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
                            return result;
                        }

                        businessLogic.LogEvent("Conexion_fallida_servidor");
                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_FAILURE };
                        return result;
                    }
                    catch (TaskCanceledException ex4)
                    {
                        businessLogic.LogEvent("TaskCanceledException_conexion_servidor");
                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
                        return result;
                    }
                    catch (TimeoutException ex5)
                    {
                        businessLogic.LogEvent("TimeoutException_conexion_servidor");
                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
                        return result;
                    }
                    catch (Exception ex3)
                    {
                        Dictionary<string, string> logData = new Dictionary<string, string>();	
                        logData.Add("mensaje", ex3.Message ?? string.Empty);	
                        businessLogic.LogEvent("Exception_conexion_servidor", logData);

                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.GENERAL_ERROR };
                        return result;
                    }
                }
                else
                {
                    result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.GENERAL_ERROR };
                    return result;
                }
            }
            #endregion

            return result;
        }
        /// <summary>
        /// Six-argument form of the same flow, with arg1 to arg6 forwarded on both runs.
        /// </summary>
        public async Task<GeneralResult<T>> ExecuteFunction<T, TParam1, TParam2, TParam3, TParam4, TParam5, TParam6>(Func<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, Task<GeneralResult<T>>> func, TParam1 arg1, TParam2 arg2, TParam3 arg3, TParam4 arg4, TParam5 arg5, TParam6 arg6) where T : class
        {
            #region variables Iniciales
            Exception lastException = null;
            string username = null;
            string password = null;
            string claveFracc = null;
            ulong permisosPantallas = 0;
            var result = default(GeneralResult<T>);
            #endregion
            #region Datos de sesión

            var properties = Application.Current.Properties;

            if (properties != null)
            {
                if (properties.ContainsKey("fenvimexusr"))
                    username = (string)properties["fenvimexusr"];

                if (properties.ContainsKey("fenvimexpwd"))
                    password = (string)properties["fenvimexpwd"];

                if (properties.ContainsKey("fenvimexPermisosPantallas"))
                    permisosPantallas = (ulong)properties["fenvimexPermisosPantallas"];
            }
            #endregion

            try
            {
                // Runs inside the try, but ObtenerPasswordSesion catches its own storage failures,
                // so it does not send control to the catches below.
                password = await ObtenerPasswordSesion(properties);
                //Primera intercepción del método
                result = await func(arg1, arg2, arg3, arg4, arg5, arg6);
            }
            catch (HttpRequestException ex)
            {
                if (ex.Message.ToLower().Contains("network") && ex.Message.ToLower().Contains("unreachable"))
                {
                    result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.NO_INTERNET_DETECTED };
                    return result;
                }
                else if (ex.Message.ToLower().Contains("timed out"))
                {
					businessLogic.LogEvent("Conexion_servidor_TimedOut");
                    result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
                    return result;
                }

                businessLogic.LogEvent("Conexion_fallida_servidor");
                result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_FAILURE };
                return result;
            }
            catch (TaskCanceledException ex2)
            {
                businessLogic.LogEvent("TaskCanceledException_conexion_servidor");
                result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
            }
            catch (TimeoutException ex3)
            {
                businessLogic.LogEvent("TimeoutException_conexion_servidor");
                result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
            }
            catch (Exception ex4)
            {
                lastException = ex4;
            }

            #region Segunda intercepción de llamada
            if (lastException != null)
            {
                var ex = lastException;
                // Only an exception from the general catch reaches this test. Timeouts and
                // cancellations never get here because lastException stays null for them.
                if (!string.IsNullOrEmpty(ex.Message) &&
                    ex.Message.ToLower().Contains("unauthorized") &&
                    !string.IsNullOrEmpty(username) &&
                    !string.IsNullOrEmpty(password))
                {
                    try
                    {
                        LoginRequestFirstTimeContainer logResp = null;

                        if (string.IsNullOrEmpty(claveFracc))
                        {
                            logResp = await businessLogic.SendLoginRequest(username, password);
                        }
                        else
                        {
                            logResp = await businessLogic.SendLoginRequest(username, password);
                        }


                        if (logResp.ServiceResp.Code == 0)
                        {
                            if (logResp.ServiceResp.MobileServiceAuthenticationToken == null)
                            {
								result = await func(arg1, arg2, arg3, arg4, arg5, arg6);
                                return result;
                            }

                            //No hará nada, aquí, solo regresa. Algunas llamadas explícitas tendrán que desechar su información y regresar error de cambio de permisos.

                            if (permisosPantallas != 0 && permisosPantallas != logResp.PermisosPantallas)
                            {
                                if (properties != null)
                                {
                                    properties["fenvimexPermisosPantallas"] = logResp.PermisosPantallas;
                                    await Application.Current.SavePropertiesAsync();
                                }

                                // Shell options are changed after the new mask is saved.
                                // ChangeShellOptions does nothing unless the current shell is an
                                // AppShell.
                                ChangeShellOptions();
                                CambioPermisos?.Invoke(this, permisosPantallas);
                                result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.GENERAL_ERROR };
                                return result;
                            }

                            result = await func(arg1, arg2, arg3, arg4, arg5, arg6);
                            return result;

                        }
                        else
                        {
							// On a failed login the retry still runs, with the same six arguments
							// as the first attempt.
							result = await func(arg1, arg2, arg3, arg4, arg5, arg6);
                            return result;
                        }
                    }
                    catch (MobileServiceInvalidOperationException ex2)
                    {
                        if (ex2.Response != null && ex2.Response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.DEVICE_IS_NO_LONGER_AUTHORIZED };
                            return result;
                        }

                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CANNOT_CALL_REST_FUNCTION };
                        return result;
                    }
                    catch (HttpRequestException ex3)
                    {
                        if (ex3.Message.ToLower().Contains("network") && ex3.Message.ToLower().Contains("unreachable"))
                        {
							result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.NO_INTERNET_DETECTED };
                            return result;
                        }
                        else if (ex3.Message.ToLower().Contains("timed out"))
                        {
							businessLogic.LogEvent("Conexion_servidor_TimedOut");
							result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
                            return result;
                        }

                        businessLogic.LogEvent("Conexion_fallida_servidor");
                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_FAILURE };
                        return result;
                    }
                    catch (TaskCanceledException ex4)
                    {
                        businessLogic.LogEvent("TaskCanceledException_conexion_servidor");
                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
                        return result;
                    }
                    catch (TimeoutException ex5)
                    {
                        businessLogic.LogEvent("TimeoutException_conexion_servidor");
                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
                        return result;
                    }
                    catch (Exception ex3)
                    {
                        Dictionary<string, string> logData = new Dictionary<string, string>();	
                        logData.Add("mensaje", ex3.Message ?? string.Empty);	
                        businessLogic.LogEvent("Exception_conexion_servidor", logData);

                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.GENERAL_ERROR };
                        return result;
                    }
                }
                else
                {
                    result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.GENERAL_ERROR };
                    return result;
                }
            }
            #endregion

            return result;
        }
        /// <summary>
        /// Seven-argument form of the same flow. The values pass to func unchanged on the first run
        /// and on the retry.
        /// </summary>
        public async Task<GeneralResult<T>> ExecuteFunction<T, TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, TParam7>(Func<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, TParam7, Task<GeneralResult<T>>> func, TParam1 arg1, TParam2 arg2, TParam3 arg3, TParam4 arg4, TParam5 arg5, TParam6 arg6, TParam7 arg7) where T : class
        {
            #region variables Iniciales
            // lastException is set only by the general catch, and only that exception opens the
            // re-login section.
            Exception lastException = null;
            string username = null;
            string password = null;
            string claveFracc = null;
            ulong permisosPantallas = 0;
            var result = default(GeneralResult<T>);
            #endregion
            #region Datos de sesión

            var properties = Application.Current.Properties;

            if (properties != null)
            {
                if (properties.ContainsKey("fenvimexusr"))
                    username = (string)properties["fenvimexusr"];

                if (properties.ContainsKey("fenvimexpwd"))
                    password = (string)properties["fenvimexpwd"];

                if (properties.ContainsKey("fenvimexPermisosPantallas"))
                    permisosPantallas = (ulong)properties["fenvimexPermisosPantallas"];
            }
            #endregion

            try
            {
                // The password is fetched first and kept only for a possible SendLoginRequest.
                // func gets just its seven arguments.
                password = await ObtenerPasswordSesion(properties);
                //Primera intercepción del método
                result = await func(arg1, arg2, arg3, arg4, arg5, arg6, arg7);
            }
            catch (HttpRequestException ex)
            {
                if (ex.Message.ToLower().Contains("network") && ex.Message.ToLower().Contains("unreachable"))
                {
                    result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.NO_INTERNET_DETECTED };
                    return result;
                }
                else if (ex.Message.ToLower().Contains("timed out"))
                {
					businessLogic.LogEvent("Conexion_servidor_TimedOut");
                    result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
                    return result;
                }

                businessLogic.LogEvent("Conexion_fallida_servidor");
                result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_FAILURE };
                return result;
            }
            catch (TaskCanceledException ex2)
            {
                businessLogic.LogEvent("TaskCanceledException_conexion_servidor");
                result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
            }
            catch (TimeoutException ex3)
            {
                businessLogic.LogEvent("TimeoutException_conexion_servidor");
                result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
            }
            catch (Exception ex4)
            {
                lastException = ex4;
            }

            #region Segunda intercepción de llamada
            if (lastException != null)
            {
                var ex = lastException;
                if (!string.IsNullOrEmpty(ex.Message) &&
                    ex.Message.ToLower().Contains("unauthorized") &&
                    !string.IsNullOrEmpty(username) &&
                    !string.IsNullOrEmpty(password))
                {
                    try
                    {
                        LoginRequestFirstTimeContainer logResp = null;

                        if (string.IsNullOrEmpty(claveFracc))
                        {
                            logResp = await businessLogic.SendLoginRequest(username, password);
                        }
                        else
                        {
                            logResp = await businessLogic.SendLoginRequest(username, password);
                        }


                        if (logResp.ServiceResp.Code == 0)
                        {
                            // With no token after a successful login, func runs again and the mask
                            // check is skipped.
                            if (logResp.ServiceResp.MobileServiceAuthenticationToken == null)
                            {
								result = await func(arg1, arg2, arg3, arg4, arg5, arg6, arg7);
                                return result;
                            }

                            //No hará nada, aquí, solo regresa. Algunas llamadas explícitas tendrán que desechar su información y regresar error de cambio de permisos.

                            if (permisosPantallas != 0 && permisosPantallas != logResp.PermisosPantallas)
                            {
                                if (properties != null)
                                {
                                    properties["fenvimexPermisosPantallas"] = logResp.PermisosPantallas;
                                    await Application.Current.SavePropertiesAsync();
                                }

                                ChangeShellOptions();
                                CambioPermisos?.Invoke(this, permisosPantallas);
                                result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.GENERAL_ERROR };
                                return result;
                            }

                            result = await func(arg1, arg2, arg3, arg4, arg5, arg6, arg7);
                            return result;

                        }
                        else
                        {
							// The retry result is returned directly. A second failure here does
							// not lead to a third attempt.
							result = await func(arg1, arg2, arg3, arg4, arg5, arg6, arg7);
                            return result;
                        }
                    }
                    catch (MobileServiceInvalidOperationException ex2)
                    {
                        if (ex2.Response != null && ex2.Response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.DEVICE_IS_NO_LONGER_AUTHORIZED };
                            return result;
                        }

                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CANNOT_CALL_REST_FUNCTION };
                        return result;
                    }
                    catch (HttpRequestException ex3)
                    {
                        if (ex3.Message.ToLower().Contains("network") && ex3.Message.ToLower().Contains("unreachable"))
                        {
							result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.NO_INTERNET_DETECTED };
                            return result;
                        }
                        else if (ex3.Message.ToLower().Contains("timed out"))
                        {
							businessLogic.LogEvent("Conexion_servidor_TimedOut");
							result = new GeneralResult<T> { InternalObject = default, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
                            return result;
                        }

                        businessLogic.LogEvent("Conexion_fallida_servidor");
                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_FAILURE };
                        return result;
                    }
                    catch (TaskCanceledException ex4)
                    {
                        businessLogic.LogEvent("TaskCanceledException_conexion_servidor");
                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
                        return result;
                    }
                    catch (TimeoutException ex5)
                    {
                        businessLogic.LogEvent("TimeoutException_conexion_servidor");
                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
                        return result;
                    }
                    catch (Exception ex3)
                    {
                        Dictionary<string, string> logData = new Dictionary<string, string>();	
                        logData.Add("mensaje", ex3.Message ?? string.Empty);	
                        businessLogic.LogEvent("Exception_conexion_servidor", logData);

                        result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.GENERAL_ERROR };
                        return result;
                    }
                }
                else
                {
                    result = new GeneralResult<T> { InternalObject = null, Res = GlobalConstants.GENERAL_ERROR };
                    return result;
                }
            }
            #endregion

            // A null returned by func on the first run comes back as null here, not wrapped in a
            // result code.
            return result;
        }
        #endregion


        #region ExecuteFunctionLogin
        /// <summary>
        /// Performs a first login. On Code 0 with a token, it stores the permission mask, the
        /// username and, when present, Tabla in app properties, moves the password into
        /// SecureStorage and saves the properties. The login response comes back in InternalObject
        /// with Res equal to its Code, so a refused login still returns it. Only exceptions produce
        /// GlobalConstants codes, and nothing is retried.
        /// </summary>
        public async Task<GeneralResult<LoginRequestFirstTimeContainer>> ExecuteFunctionLogin(string username, string password)
        {
            #region variables Iniciales
            GeneralResult<LoginRequestFirstTimeContainer> result = null;
            var dicProps = Xamarin.Forms.Application.Current.Properties;
            #endregion
            try
            {
                // Unlike ExecuteFunction, there is no retry: the request is sent once and its
                // failures are mapped directly.
                var logResp = await businessLogic.SendLoginRequest(username, password);

                if (logResp.ServiceResp.Code == 0)
                {
                    // Nothing is stored when Code is non-zero or the token is null, yet the
                    // response is still returned with that Code.
                    if (logResp.ServiceResp.MobileServiceAuthenticationToken != null)
                    {
                        if (dicProps != null)
                        {
                            // The mask written here is the value ExecuteFunction later compares
                            // after a re-login. A stored 0 turns that comparison off.
                            dicProps["fenvimexPermisosPantallas"] = logResp.PermisosPantallas;
                            dicProps["fenvimexusr"] = username;
                            // The password goes only to SecureStorage, and the properties entry is
                            // removed so ObtenerPasswordSesion finds it there. If SetAsync throws,
                            // the general catch returns GENERAL_ERROR and the properties are not
                            // saved.
                            await SecureStorage.SetAsync("fenvimexpwd", password);
                            dicProps.Remove("fenvimexpwd");

                            // A null or empty Tabla leaves any earlier fenvimextabla value in
                            // place.
                            if (!string.IsNullOrEmpty(logResp.Tabla))
                            {
                                dicProps["fenvimextabla"] = logResp.Tabla;
                            }
                            

                            await Xamarin.Forms.Application.Current.SavePropertiesAsync();
                        }

                    }
                }

                // Reached whenever the request completes without an exception. Res carries the
                // service Code, so 0 means the login was accepted.
                result = new GeneralResult<LoginRequestFirstTimeContainer> { InternalObject = logResp, Res = logResp.ServiceResp.Code };

            }
            catch (MobileServiceInvalidOperationException ex)
            {
                // A 401 from the login itself yields DEVICE_IS_NO_LONGER_AUTHORIZED, and other
                // statuses yield SERVER_CANNOT_CALL_REST_FUNCTION.
                if (ex.Response != null && ex.Response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    result = new GeneralResult<LoginRequestFirstTimeContainer> { InternalObject = null, Res = GlobalConstants.DEVICE_IS_NO_LONGER_AUTHORIZED };
                    return result;
                }

                result = new GeneralResult<LoginRequestFirstTimeContainer> { InternalObject = null, Res = GlobalConstants.SERVER_CANNOT_CALL_REST_FUNCTION };
                return result;
            }
            catch (HttpRequestException ex)
            {
                if (ex.Message.ToLower().Contains("network") && ex.Message.ToLower().Contains("unreachable"))
                {
                    result = new GeneralResult<LoginRequestFirstTimeContainer> { InternalObject = null, Res = GlobalConstants.NO_INTERNET_DETECTED };
                    return result;
                }
                else if (ex.Message.ToLower().Contains("timed out"))
                {
                    businessLogic.LogEvent("Conexion_servidor_TimedOut");
                    result = new GeneralResult<LoginRequestFirstTimeContainer> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
                    return result;
                }

                businessLogic.LogEvent("Conexion_fallida_servidor");
                result = new GeneralResult<LoginRequestFirstTimeContainer> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_FAILURE };
                return result;
            }
            catch (TaskCanceledException ex2)
            {
                // No return here: result is set and the method ends at the final return with the
                // timeout code.
                businessLogic.LogEvent("TaskCanceledException_conexion_servidor");
                result = new GeneralResult<LoginRequestFirstTimeContainer> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
            }
            catch (TimeoutException ex3)
            {
                businessLogic.LogEvent("TimeoutException_conexion_servidor");
                result = new GeneralResult<LoginRequestFirstTimeContainer> { InternalObject = null, Res = GlobalConstants.SERVER_CONNECTION_TIMEOUT };
            }
            catch (Exception ex)
            {
                // Other exceptions, including a failed SecureStorage write, are logged with their
                // message and give GENERAL_ERROR.
                Dictionary<string, string> logData = new Dictionary<string, string>();	
                logData.Add("mensaje", ex.Message ?? string.Empty);	
                businessLogic.LogEvent("Exception_conexion_servidor", logData);
                result = new GeneralResult<LoginRequestFirstTimeContainer> { InternalObject = null, Res = GlobalConstants.GENERAL_ERROR };
            }

            // result is never null here, since every path above assigns a new GeneralResult before
            // reaching this line.
            return result;

        }
        #endregion
    }
}
