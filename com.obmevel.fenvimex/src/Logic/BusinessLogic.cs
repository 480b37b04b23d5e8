using com.obmevel.fenvimex.Common;
using com.obmevel.fenvimex.Containers;
using com.obmevel.fenvimex.FireBaseLog.Class;
using com.obmevel.fenvimex.Network;
using com.obmevel.fenvimex.Security.Class;
using com.obmevel.SharedElementsNetCore.Containers;
using com.ObmeVel.peldenoap.CommonElements.Containers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;

namespace com.obmevel.fenvimex.Logic
{
    /// <summary>
    /// The app's side of the back-end web service, one per App. Every server call is
    /// POST api/&lt;method name&gt; with the arguments as one JSON object, answered with
    /// {"Res": int, "InternalObject": …}. The token of the last login goes with every call. Transport
    /// errors are thrown, and an HTTP error status throws MobileServiceInvalidOperationException,
    /// so that ExecuteFunction maps them to its codes and logs in again on "Unauthorized".
    /// Server methods are single, non-overloaded methods: callers pass them as method groups.
    /// </summary>
    public class BusinessLogic
    {
        private readonly HttpClient cliente;
        private readonly FirebaseAnalyticsService analytics = new FirebaseAnalyticsService();
        private readonly SecurityFunctions seguridad = new SecurityFunctions();
        private string token;

        /// <summary>
        /// Device id (Properties "fenvimexusr") and its encrypted form, set by
        /// GuardarIdDispositivoEncriptado and sent at registration.
        /// </summary>
        public string idDispositivo { get; private set; }
        public string idDispositivoEncriptado { get; private set; }

        /// <summary>
        /// The server address comes from FENVIMEX_SERVIDOR, else http://localhost:5080/.
        /// </summary>
        public BusinessLogic()
        {
            string servidor = Environment.GetEnvironmentVariable("FENVIMEX_SERVIDOR");
            cliente = new HttpClient();
            if (Uri.TryCreate(string.IsNullOrEmpty(servidor) ? "http://localhost:5080/" : servidor, UriKind.Absolute, out Uri direccion))
            {
                cliente.BaseAddress = direccion;
            }
        }

        public void LogEvent(string eventName)
        {
            analytics.LogEvent(eventName);
        }

        public void LogEvent(string eventName, IDictionary<string, string> parameters)
        {
            analytics.LogEvent(eventName, parameters);
        }

        /// <summary>
        /// 0 when the server address parses and its host name resolves; -1 otherwise.
        /// </summary>
        public int CheckServerName()
        {
            if (cliente.BaseAddress == null)
            {
                return -1;
            }
            try
            {
                return Dns.GetHostAddresses(cliente.BaseAddress.DnsSafeHost).Length > 0 ? 0 : -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Keeps the device id and encrypts it with the app's key and IV (the IV as its UTF-8
        /// bytes). A failed encryption leaves idDispositivoEncriptado null.
        /// </summary>
        public void GuardarIdDispositivoEncriptado(string idDispositivo)
        {
            this.idDispositivo = idDispositivo;
            int res = seguridad.DoEncrypt(idDispositivo, SpConstants.ky, Encoding.UTF8.GetBytes(SpConstants.iv), out string cifrado, out string error);
            this.idDispositivoEncriptado = res == 0 ? cifrado : null;
        }

        /// <summary>
        /// Logs the device in; a reply with code 0 leaves its token for the calls that follow.
        /// </summary>
        public async Task<LoginRequestFirstTimeContainer> SendLoginRequest(string username, string password)
        {
            var respuesta = await Llamar<LoginRequestFirstTimeContainer>(new { username, password });
            if (respuesta?.ServiceResp != null && respuesta.ServiceResp.Code == 0)
            {
                token = respuesta.ServiceResp.MobileServiceAuthenticationToken;
            }
            return respuesta;
        }

        /// <summary>
        /// InternalObject1 is the device's new password, InternalObject2 its communities by key.
        /// </summary>
        public Task<GeneralResult<Tuplos<string, Dictionary<string, FraccionamientosContainer>>>> RegistrarDispositivo(DispositivosContainer dispositivo)
            => Llamar<GeneralResult<Tuplos<string, Dictionary<string, FraccionamientosContainer>>>>(new { dispositivo });

        /// <summary>
        /// One entry per community: NombreFraccionamiento holds its base date (yyyy-MM-dd).
        /// </summary>
        public Task<GeneralResult<RespuestaListaObjetos<List<FraccionamientosContainer>, FraccionamientosContainer>>> ObtenerFechasMinimasPorFracc()
            => Llamar<GeneralResult<RespuestaListaObjetos<List<FraccionamientosContainer>, FraccionamientosContainer>>>(new { });

        public Task<GeneralResult<RespuestaListaObjetos<List<FraccionamientosContainer>, FraccionamientosContainer>>> GetListaResidentesPorFraccionamiento(string claveFraccionamiento)
            => Llamar<GeneralResult<RespuestaListaObjetos<List<FraccionamientosContainer>, FraccionamientosContainer>>>(new { claveFraccionamiento });

        /// <summary>
        /// One record: val1 minimum OS version, val2 latest app version, val3 store link.
        /// </summary>
        public Task<GeneralResult<RespuestaDatosStringContainer>> GetMobileVersion()
            => Llamar<GeneralResult<RespuestaDatosStringContainer>>(new { });

        public Task<GeneralResult<List<GuardiasContainer>>> CargarDatosGuardias(string tabla)
            => Llamar<GeneralResult<List<GuardiasContainer>>>(new { tabla });

        /// <summary>
        /// InternalObject is the guard's id.
        /// </summary>
        public Task<GeneralResult<string>> RegistrarGuardia(GuardiaContainerResp guardia)
            => Llamar<GeneralResult<string>>(new { guardia });

        public Task<GeneralResult<string>> BorrarGuardia(string idGuardia, string tabla)
            => Llamar<GeneralResult<string>>(new { idGuardia, tabla });

        /// <summary>
        /// token is the scanned text of the QR code; Res is its status (GlobalConstants.QR_CODE_*).
        /// </summary>
        public Task<GeneralResult<ResultadoInfoCodigoQR>> GetQrInfo(string token)
            => Llamar<GeneralResult<ResultadoInfoCodigoQR>>(new { token });

        /// <summary>
        /// Saves a visitor's entry or exit (tipoAcceso "ENTRADA" or "SALIDA") in the access log:
        /// datosQR for a QR pass, else datosManual. InternalObject is the log record's id.
        /// </summary>
        public Task<GeneralResult<string>> RegistrarAcceso(string tabla, string tipoAcceso, ResultadoInfoCodigoQR datosQR, AccesoManualContainer datosManual)
            => Llamar<GeneralResult<string>>(new { tabla, tipoAcceso, datosQR, datosManual });

        /// <summary>
        /// Page numPagina (from 1) of the community's access log, newest first, without photos:
        /// tipoFiltro is a TipoFiltroEnum (the value the plates, card number or IDPropiedad) and
        /// tipoAcceso "", "ENTRADA" or "SALIDA". An empty page is -2.
        /// </summary>
        public Task<GeneralResult<RespuestaListaObjetos<List<RespuestaRegistrosBitacora>, RespuestaRegistrosBitacora>>> ObtenerRegistrosBitacora(string tabla, string claveFracc, int numPagina, int tipoFiltro, string valorFiltro, string tipoAcceso)
            => Llamar<GeneralResult<RespuestaListaObjetos<List<RespuestaRegistrosBitacora>, RespuestaRegistrosBitacora>>>(new { tabla, claveFracc, numPagina, tipoFiltro, valorFiltro, tipoAcceso });

        /// <summary>
        /// The log record whose photos code is codigoFotografias, with its photos; none is -2.
        /// </summary>
        public Task<GeneralResult<RespuestaRegistrosBitacora>> ObtenerFotografiasBitacora(string tabla, string codigoFotografias)
            => Llamar<GeneralResult<RespuestaRegistrosBitacora>>(new { tabla, codigoFotografias });

        /// <summary>
        /// Posts argumentos to api/&lt;metodo&gt; (the calling method's name) and reads the reply
        /// as T. A server method is one line: Llamar&lt;GeneralResult&lt;X&gt;&gt;(new { arg1, arg2 }).
        /// </summary>
        private async Task<T> Llamar<T>(object argumentos, [CallerMemberName] string metodo = "")
        {
            var solicitud = new HttpRequestMessage(HttpMethod.Post, "api/" + metodo)
            {
                Content = new StringContent(JsonConvert.SerializeObject(argumentos), Encoding.UTF8, "application/json")
            };
            if (!string.IsNullOrEmpty(token))
            {
                solicitud.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            var respuesta = await cliente.SendAsync(solicitud);
            if (!respuesta.IsSuccessStatusCode)
            {
                throw new MobileServiceInvalidOperationException($"The request could not be completed. ({respuesta.StatusCode})", solicitud, respuesta);
            }
            return JsonConvert.DeserializeObject<T>(await respuesta.Content.ReadAsStringAsync());
        }
    }
}
