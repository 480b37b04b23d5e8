// Stand-in for the back-end web service: visitors' entries and exits, saved in the access log.
using System.Globalization;
using System.Text.Json;
using com.obmevel.SharedElementsNetCore.Containers;
using com.obmevel.SharedElementsNetCore.Global;

namespace fenvimex.Server
{
    /// <summary>
    /// Saves an entry or exit as a log record (Estado.Bitacora), QR or manual. A QR entry counts as
    /// a use of its invitation, and an invitation whose uses are spent cannot enter again.
    /// </summary>
    public static class Accesos
    {
        public record ArgsAcceso(string Tabla, string TipoAcceso, ResultadoInfoCodigoQR DatosQR, AccesoManualContainer DatosManual);

        /// <summary>
        /// Longest text each captured field takes, and the code a longer one gets.
        /// </summary>
        static readonly (Func<AccesoManualContainer, string> Campo, int Maximo, int Codigo)[] Limites =
        {
            (d => d.Placas, 15, GlobalConstants.INVALID_LICENCE_PLATES),
            (d => d.NumTarjeton, 20, GlobalConstants.INVALID_NUM_TARJETON),
            (d => d.MarcaVehiculo, 30, GlobalConstants.INVALID_VEHICLE_BRAND),
            (d => d.ColorVehiculo, 30, GlobalConstants.INVALID_VEHICLE_COLOR),
            (d => d.NumCajon, 20, GlobalConstants.INVALID_NUM_CAJON),
            (d => d.DetallesAdicionales, 500, GlobalConstants.INVALID_ADDITIONAL_DETAILS)
        };

        public static void Map(WebApplication app, Estado estado)
        {
            Api.Map<ArgsAcceso>(app, estado, "RegistrarAcceso", (a, dispositivo) =>
            {
                if (a.Tabla != dispositivo.Tabla)
                {
                    return new Respuesta(GlobalConstants.INVALID_TABLE_VALUE);
                }
                if (a.TipoAcceso != "ENTRADA" && a.TipoAcceso != "SALIDA")
                {
                    return new Respuesta(GlobalConstants.INVALID_TIPO_ACCESO);
                }
                var q = a.DatosQR;
                var datos = q == null ? a.DatosManual : new AccesoManualContainer
                {
                    TipoAccesoVisitante = q.TipoAccesoVisitante,
                    Placas = q.Placas,
                    MarcaVehiculo = q.MarcaVehiculo,
                    ColorVehiculo = q.ColorVehiculo,
                    NumTarjeton = q.NumTarjeton,
                    NumCajon = q.NumCajon,
                    DetallesAdicionales = q.DetallesAdicionales,
                    IDGuardia = q.IDGuardia,
                    NombreGuardia = q.NombreGuardia,
                    FechaAccesoUTC = q.FechaAccesoUTC,
                    ResizedImageArrayCredencialPeatonal = q.ResizedImageArrayCredencialPeatonal,
                    ResizedImageArrayCredencialVehiculo = q.ResizedImageArrayCredencialVehiculo,
                    ResizedImageArrayPlacas = q.ResizedImageArrayPlacas
                };
                if (datos == null)
                {
                    return new Respuesta(GlobalConstants.INVALID_INPUT_PARAMETER);
                }

                // A QR access takes its community, unit and visitor from the invitation.
                Invitacion invitacion = null;
                if (q != null)
                {
                    invitacion = estado.Invitaciones.FirstOrDefault(i => i.QR == q.QR && dispositivo.Fraccionamientos.Contains(i.ClaveFracc));
                    if (invitacion == null || (a.TipoAcceso == "ENTRADA" && invitacion.UsosPermitidos > 0 && invitacion.Usos >= invitacion.UsosPermitidos))
                    {
                        return new Respuesta(GlobalConstants.CANNOT_REGISTER_QR_ENTRANCE);
                    }
                    datos.ClaveFracc = invitacion.ClaveFracc;
                    datos.ClavePropiedadesVisitar = new Dictionary<int, string> { { int.Parse(invitacion.ClaveCasaAutor), null } };
                    datos.NombreVisitante = invitacion.NombreDescripcion;
                    datos.CodTipoVisitante = invitacion.CodTipoVisitante;
                    datos.StrTipoVisitante = invitacion.StrTipoVisitante;
                }

                var comunidad = dispositivo.Fraccionamientos.Contains(datos.ClaveFracc) ? estado.BuscarComunidad(datos.ClaveFracc) : null;
                if (comunidad == null)
                {
                    return new Respuesta(GlobalConstants.DEVICE_DOESNOT_HAVE_ACCESS_TO_FRACC);
                }
                if (datos.TipoAccesoVisitante != "PEATONAL" && datos.TipoAccesoVisitante != "VEHICULO")
                {
                    return new Respuesta(GlobalConstants.INVALID_TIPO_ACCESO);
                }
                // An entry visits at least one unit; every unit named must be the community's.
                var unidades = datos.ClavePropiedadesVisitar ?? new Dictionary<int, string>();
                if ((a.TipoAcceso == "ENTRADA" && unidades.Count == 0) ||
                    unidades.Keys.Any(k => !comunidad.Propiedades.ContainsKey(k.ToString(CultureInfo.InvariantCulture))))
                {
                    return new Respuesta(GlobalConstants.INVALID_CLAVE_CASA);
                }
                var limite = Limites.FirstOrDefault(l => (l.Campo(datos) ?? string.Empty).Length > l.Maximo);
                if (limite.Campo != null)
                {
                    return new Respuesta(limite.Codigo);
                }
                if (!DateTime.TryParseExact(datos.FechaAccesoUTC, "dd/MM/yyyy H:mm:ss", CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out DateTime utc))
                {
                    return new Respuesta(GlobalConstants.CANT_GET_LOCAL_TIME);
                }

                // The record is the access as sent, with the units' names, the community's local
                // time and, when there are photos, the code the log serves them by.
                var registro = JsonSerializer.Deserialize<RespuestaRegistrosBitacora>(JsonSerializer.Serialize(datos));
                registro.ClavePropiedadesVisitar = unidades.ToDictionary(u => u.Key, u => comunidad.Propiedades[u.Key.ToString(CultureInfo.InvariantCulture)].NombrePropiedad);
                registro.NombreCasa = unidades.Count == 0 ? null : string.Join(", ", registro.ClavePropiedadesVisitar.Values);
                registro.NombreFraccionamiento = comunidad.NombreFraccionamiento;
                var local = estado.HoraLocal(comunidad, utc);
                registro.FechaLocal = local.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                registro.HoraLocal = local.ToString("HH:mm", CultureInfo.InvariantCulture);
                registro.UsoHorarioLocal = comunidad.ShortTimeZone;
                registro.IDRegistro = Guid.NewGuid().ToString("N");
                registro.ModoRegistro = invitacion == null ? "MANUAL" : "QR";
                registro.CategoriaAcceso = a.TipoAcceso;
                registro.QR = invitacion?.QR;
                registro.IdDispositivo = dispositivo.IdDispositivo;
                registro.TablaDispositivo = dispositivo.Tabla;
                if (registro.ResizedImageArrayCredencialPeatonal != null || registro.ResizedImageArrayCredencialVehiculo != null || registro.ResizedImageArrayPlacas != null)
                {
                    registro.CodigoFotografias = Guid.NewGuid().ToString("N");
                }

                if (invitacion != null && a.TipoAcceso == "ENTRADA")
                {
                    invitacion.Usos++;
                }
                estado.Bitacora.Add(registro);
                return new Respuesta(GlobalConstants.OK, registro.IDRegistro);
            });
        }
    }
}
