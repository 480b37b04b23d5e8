// Stand-in for the back-end web service: pre-registration, registration, login, communities and
// version limits.
using System.Security.Cryptography;
using com.obmevel.SharedElementsNetCore.Calculations;
using com.obmevel.SharedElementsNetCore.Containers;
using com.obmevel.SharedElementsNetCore.Global;
using com.ObmeVel.peldenoap.CommonElements.Containers;

namespace fenvimex.Server
{
    /// <summary>
    /// The administrator's calls (pre-register, revoke) and the device's life: registration, login,
    /// its communities with their units and base dates, and the version limits.
    /// </summary>
    public static class Dispositivos
    {
        public record ArgsPreRegistro(string IdDispositivo, string DV, List<string> Fraccionamientos);
        public record ArgsIdDispositivo(string IdDispositivo);
        public record ArgsRegistro(DispositivosContainer Dispositivo);
        public record ArgsLogin(string Username, string Password);
        public record ArgsFraccionamiento(string ClaveFraccionamiento);

        public static void Map(WebApplication app, Estado estado)
        {
            // Administrator: the device id and check digit the app shows give a validation code
            // (8 hex digits) for the given communities, all of them if none are given. Doing it
            // again for a registered or revoked device lets it register anew.
            app.MapPost("admin/PreRegistrarDispositivo", (ArgsPreRegistro a) =>
            {
                lock (estado)
                {
                    if (string.IsNullOrEmpty(a.IdDispositivo) || string.IsNullOrEmpty(a.DV) ||
                        !string.Equals(CheckDigits.CalculateAlphanumericCheckDigit(a.IdDispositivo, true), a.DV, StringComparison.OrdinalIgnoreCase))
                    {
                        return Results.BadRequest("El dígito verificador no corresponde al identificador.");
                    }
                    var claves = a.Fraccionamientos ?? estado.Comunidades.Select(c => c.ClaveFraccionamiento).ToList();
                    var comunidad = estado.BuscarComunidad(claves.FirstOrDefault());
                    if (!estado.Dispositivos.TryGetValue(a.IdDispositivo, out Dispositivo dispositivo))
                    {
                        dispositivo = new Dispositivo { IdDispositivo = a.IdDispositivo };
                        estado.Dispositivos.Add(a.IdDispositivo, dispositivo);
                    }
                    dispositivo.Estatus = Dispositivo.PreRegistrado;
                    dispositivo.CodigoValidacion = RandomNumberGenerator.GetHexString(8, true);
                    dispositivo.Fraccionamientos = claves;
                    dispositivo.Tabla = comunidad?.Tabla;
                    dispositivo.PermisosPantallas = comunidad?.PermisosPantallas ?? 0;
                    return Results.Json(new { dispositivo.CodigoValidacion });
                }
            });

            // Administrator: the device is no longer authorised; its tokens die with it.
            app.MapPost("admin/RevocarDispositivo", (ArgsIdDispositivo a) =>
            {
                lock (estado)
                {
                    if (!estado.Dispositivos.TryGetValue(a.IdDispositivo ?? "", out Dispositivo dispositivo))
                    {
                        return Results.NotFound();
                    }
                    dispositivo.Estatus = Dispositivo.Revocado;
                    foreach (var token in estado.Sesiones.Where(s => s.Value.IdDispositivo == a.IdDispositivo).Select(s => s.Key).ToList())
                    {
                        estado.Sesiones.Remove(token);
                    }
                    return Results.Ok();
                }
            });

            Api.MapPublico<SinArgumentos>(app, estado, "GetMobileVersion", a => new Respuesta(GlobalConstants.OK, new RespuestaDatosStringContainer
            {
                ListaContenidoDatos = new List<GeneralStringsContainer>
                {
                    new GeneralStringsContainer { val1 = estado.Version.MinimoOS, val2 = estado.Version.UltimaVersionApp, val3 = estado.Version.LigaTienda }
                }
            }));

            // A new password and the device's communities, each with its units.
            Api.MapPublico<ArgsRegistro>(app, estado, "RegistrarDispositivo", a =>
            {
                if (!estado.Dispositivos.TryGetValue(a.Dispositivo.IdDispositivo ?? "", out Dispositivo dispositivo))
                {
                    return new Respuesta(GlobalConstants.DEVICE_ID_NOT_PREREGISTERED);
                }
                if (dispositivo.Estatus != Dispositivo.PreRegistrado)
                {
                    return new Respuesta(GlobalConstants.DEVICE_ID_PREREGISTRATION_IS_NOT_PENDING);
                }
                if (!string.Equals(dispositivo.CodigoValidacion, a.Dispositivo.CodigoValidacion, StringComparison.OrdinalIgnoreCase))
                {
                    return new Respuesta(GlobalConstants.DEVICE_VALIDATION_CODE_IS_INVALID);
                }
                var comunidades = dispositivo.Fraccionamientos.Select(estado.BuscarComunidad).Where(c => c != null).ToList();
                if (comunidades.Count == 0)
                {
                    return new Respuesta(GlobalConstants.DEVICE_ID_PREREGISTRATION_HAS_NO_CONDOS);
                }
                dispositivo.Estatus = Dispositivo.Registrado;
                dispositivo.Pass = RandomNumberGenerator.GetHexString(32, true);
                dispositivo.Datos = a.Dispositivo;
                return new Respuesta(GlobalConstants.OK, new
                {
                    InternalObject1 = dispositivo.Pass,
                    InternalObject2 = comunidades.ToDictionary(c => c.ClaveFraccionamiento, c => c.Contenedor())
                });
            });

            // Anything but a registered device with its password gets 401 (the app's 2017).
            Api.MapPublico<ArgsLogin>(app, estado, "SendLoginRequest", a =>
            {
                if (!estado.Dispositivos.TryGetValue(a.Username ?? "", out Dispositivo dispositivo) ||
                    dispositivo.Estatus != Dispositivo.Registrado || dispositivo.Pass != a.Password)
                {
                    return Results.Unauthorized();
                }
                string token = RandomNumberGenerator.GetHexString(40, true);
                estado.Sesiones[token] = new Sesion(dispositivo.IdDispositivo, DateTime.UtcNow + estado.VigenciaToken);
                return new LoginRequestFirstTimeContainer
                {
                    PermisosPantallas = dispositivo.PermisosPantallas,
                    MultiplesPropiedades = (short)(dispositivo.Fraccionamientos.Count > 1 ? 1 : 0),
                    ServiceResp = new MobileServiceUserResp(dispositivo.IdDispositivo) { Code = GlobalConstants.OK, MobileServiceAuthenticationToken = token },
                    Tabla = dispositivo.Tabla
                };
            });

            // NombreFraccionamiento carries the base date, as the app stores it.
            Api.Map<SinArgumentos>(app, estado, "ObtenerFechasMinimasPorFracc", (a, dispositivo) =>
                new Respuesta(GlobalConstants.OK, new RespuestaListaObjetos<List<FraccionamientosContainer>, FraccionamientosContainer>
                {
                    ListaObjetos = dispositivo.Fraccionamientos.Select(estado.BuscarComunidad).Where(c => c != null)
                        .Select(c => new FraccionamientosContainer { ClaveFraccionamiento = c.ClaveFraccionamiento, NombreFraccionamiento = c.FechaBase, ShortTimeZone = c.ShortTimeZone })
                        .ToList()
                }));

            Api.Map<ArgsFraccionamiento>(app, estado, "GetListaResidentesPorFraccionamiento", (a, dispositivo) =>
            {
                var comunidad = estado.BuscarComunidad(a.ClaveFraccionamiento);
                if (comunidad == null || !dispositivo.Fraccionamientos.Contains(comunidad.ClaveFraccionamiento))
                {
                    return new Respuesta(GlobalConstants.DEVICE_DOESNOT_HAVE_ACCESS_TO_FRACC);
                }
                return new Respuesta(GlobalConstants.OK, new RespuestaListaObjetos<List<FraccionamientosContainer>, FraccionamientosContainer>
                {
                    ListaObjetos = new List<FraccionamientosContainer> { comunidad.Contenedor() }
                });
            });
        }
    }
}
