// Stand-in for the back-end web service: the reply shape and the mapping of the app's calls.
using com.obmevel.SharedElementsNetCore.Global;

namespace fenvimex.Server
{
    /// <summary>
    /// Reply of every call but the login: {"Res": int, "InternalObject": …}, read by the app straight
    /// into GeneralResult&lt;T&gt;.
    /// </summary>
    public record Respuesta(int Res, object InternalObject = null);

    /// <summary>
    /// Body of the calls that take no argument.
    /// </summary>
    public record SinArgumentos;

    /// <summary>
    /// Maps the app's calls: POST api/&lt;metodo&gt;, the arguments as one JSON object bound to TArgs
    /// (names match case-insensitively). Each call runs under the state's lock; an exception becomes
    /// Res 2000. An action may return an IResult (e.g. Results.Unauthorized()) instead of a reply.
    /// </summary>
    public static class Api
    {
        /// <summary>
        /// A call that needs a live login token: HTTP 401 without one; the action gets the caller's
        /// device.
        /// </summary>
        public static void Map<TArgs>(WebApplication app, Estado estado, string metodo, Func<TArgs, Dispositivo, object> accion)
        {
            app.MapPost("api/" + metodo, (TArgs argumentos, HttpContext contexto) =>
            {
                lock (estado)
                {
                    var dispositivo = estado.Autenticar(contexto);
                    return dispositivo == null ? Results.Unauthorized() : Ejecutar(() => accion(argumentos, dispositivo));
                }
            });
        }

        /// <summary>
        /// A call open before login (version check, registration, login).
        /// </summary>
        public static void MapPublico<TArgs>(WebApplication app, Estado estado, string metodo, Func<TArgs, object> accion)
        {
            app.MapPost("api/" + metodo, (TArgs argumentos) =>
            {
                lock (estado)
                {
                    return Ejecutar(() => accion(argumentos));
                }
            });
        }

        private static IResult Ejecutar(Func<object> accion)
        {
            try
            {
                var resultado = accion();
                return resultado as IResult ?? Results.Json(resultado);
            }
            catch (Exception)
            {
                return Results.Json(new Respuesta(GlobalConstants.EXCEPTION_AT_SERVER_SIDE));
            }
        }
    }
}
