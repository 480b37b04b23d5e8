// Stand-in for the back-end web service: its state in memory (communities, devices, sessions,
// guards, QR invitations, access log).
using System.Globalization;
using System.Text.Json;
using com.obmevel.SharedElementsNetCore.Containers;
using com.obmevel.SharedElementsNetCore.Global;

namespace fenvimex.Server
{
    /// <summary>
    /// Everything the server knows, in memory. Communities, version limits and QR invitations come
    /// from seed.json; devices, sessions, guards and the access log are built up by the calls.
    /// Handlers run under lock (estado) (see Api).
    /// </summary>
    public class Estado
    {
        public DateTime InicioUtc { get; } = DateTime.UtcNow;
        /// <summary>
        /// How long a login token lasts (seed "VigenciaToken"; option --VigenciaTokenSegundos).
        /// </summary>
        public TimeSpan VigenciaToken { get; set; }
        public LimitesVersion Version { get; set; }
        public List<Comunidad> Comunidades { get; set; }
        public List<Invitacion> Invitaciones { get; set; }
        public Dictionary<string, Dispositivo> Dispositivos { get; } = new Dictionary<string, Dispositivo>();
        public Dictionary<string, Sesion> Sesiones { get; } = new Dictionary<string, Sesion>();
        /// <summary>
        /// Access log: entries and exits registered by the devices, newest last.
        /// </summary>
        public List<RespuestaRegistrosBitacora> Bitacora { get; } = new List<RespuestaRegistrosBitacora>();

        /// <summary>
        /// Reads the seed and fixes the invitations' dates, which it gives relative to the start.
        /// </summary>
        public static Estado Cargar(string archivo)
        {
            var estado = JsonSerializer.Deserialize<Estado>(File.ReadAllText(archivo), new JsonSerializerOptions(JsonSerializerDefaults.Web));
            foreach (var invitacion in estado.Invitaciones)
            {
                invitacion.Fijar(estado.HoraLocal(estado.BuscarComunidad(invitacion.ClaveFracc), estado.InicioUtc));
            }
            return estado;
        }

        public Comunidad BuscarComunidad(string clave) => Comunidades.FirstOrDefault(c => c.ClaveFraccionamiento == clave);

        public DateTime HoraLocal(Comunidad comunidad, DateTime utc) => utc + comunidad.DesfaseUTC;

        /// <summary>
        /// The registered device whose bearer token is live, or null (the call then gets 401).
        /// </summary>
        public Dispositivo Autenticar(HttpContext contexto)
        {
            string cabecera = contexto.Request.Headers.Authorization;
            if (cabecera == null || !cabecera.StartsWith("Bearer ") ||
                !Sesiones.TryGetValue(cabecera.Substring("Bearer ".Length), out Sesion sesion))
            {
                return null;
            }
            if (sesion.ExpiraUtc <= DateTime.UtcNow)
            {
                Sesiones.Remove(cabecera.Substring("Bearer ".Length));
                return null;
            }
            return Dispositivos.TryGetValue(sesion.IdDispositivo, out Dispositivo dispositivo) &&
                dispositivo.Estatus == Dispositivo.Registrado ? dispositivo : null;
        }
    }

    public record Sesion(string IdDispositivo, DateTime ExpiraUtc);

    /// <summary>
    /// What GetMobileVersion answers: val1, val2 and val3 of its one record.
    /// </summary>
    public class LimitesVersion
    {
        public string MinimoOS { get; set; }
        public string UltimaVersionApp { get; set; }
        public string LigaTienda { get; set; }
    }

    /// <summary>
    /// A community as the app gets it (key, name, short time zone, logo, units by IDPropiedad as
    /// text), plus its UTC offset, base date (yyyy-MM-dd), the screen permissions and the table name
    /// its devices get at login.
    /// </summary>
    public class Comunidad : FraccionamientosContainer
    {
        public TimeSpan DesfaseUTC { get; set; }
        public string FechaBase { get; set; }
        public ulong PermisosPantallas { get; set; }
        public string Tabla { get; set; }

        public FraccionamientosContainer Contenedor() => new FraccionamientosContainer
        {
            ClaveFraccionamiento = ClaveFraccionamiento,
            NombreFraccionamiento = NombreFraccionamiento,
            ShortTimeZone = ShortTimeZone,
            LogoImage = LogoImage,
            Propiedades = Propiedades
        };
    }

    /// <summary>
    /// A device: pre-registered by the administrator, registered by the app, or revoked.
    /// </summary>
    public class Dispositivo
    {
        public const string PreRegistrado = "PREREGISTRADO";
        public const string Registrado = "REGISTRADO";
        public const string Revocado = "REVOCADO";

        public string IdDispositivo { get; set; }
        public string Estatus { get; set; }
        public string CodigoValidacion { get; set; }
        public List<string> Fraccionamientos { get; set; }
        public string Pass { get; set; }
        public string Tabla { get; set; }
        public ulong PermisosPantallas { get; set; }
        public DispositivosContainer Datos { get; set; }
        public List<GuardiaContainerResp> Guardias { get; } = new List<GuardiaContainerResp>();
    }

    /// <summary>
    /// A visitor's QR invitation. QREnc is the text the QR image holds (what the app scans). The seed
    /// gives the validity as days from the start (DesdeDias, HastaDias) at local times of day
    /// (HoraDesde, HoraHasta, also the daily hours), and the allowed weekdays as a mask whose bit 0
    /// is the start day; Fijar turns them into ValidoDesde/ValidoHasta and DiasAcceso (Monday 1 …
    /// Sunday 64). UsosPermitidos 0 means no limit. Estatus: ACTIVO, INACTIVO or BORRADO.
    /// </summary>
    public class Invitacion
    {
        public string QR { get; set; }
        public string QREnc { get; set; }
        public string ClaveFracc { get; set; }
        public string ClaveCasaAutor { get; set; }
        public string NombreDescripcion { get; set; }
        public string CodTipoVisitante { get; set; }
        public string StrTipoVisitante { get; set; }
        public string TipoAccesoVisitante { get; set; }
        public int DesdeDias { get; set; }
        public TimeSpan HoraDesde { get; set; }
        public int HastaDias { get; set; }
        public TimeSpan HoraHasta { get; set; }
        public int DiasAccesoRelativos { get; set; }
        public int UsosPermitidos { get; set; }
        public int Usos { get; set; }
        public string Estatus { get; set; }
        public DateTime ValidoDesde { get; set; }
        public DateTime ValidoHasta { get; set; }
        public int DiasAcceso { get; set; }

        public static int BitDia(DayOfWeek dia) => 1 << (((int)dia + 6) % 7);

        public void Fijar(DateTime inicioLocal)
        {
            ValidoDesde = inicioLocal.Date.AddDays(DesdeDias) + HoraDesde;
            ValidoHasta = inicioLocal.Date.AddDays(HastaDias) + HoraHasta;
            DiasAcceso = 0;
            for (int dia = 0; dia < 7; dia++)
            {
                if ((DiasAccesoRelativos & (1 << dia)) != 0)
                {
                    DiasAcceso |= BitDia(inicioLocal.AddDays(dia).DayOfWeek);
                }
            }
        }

        /// <summary>
        /// The status at the community's local time, as a GlobalConstants.QR_CODE_* code.
        /// </summary>
        public int CalcularEstatus(DateTime ahoraLocal)
        {
            switch (Estatus)
            {
                case "BORRADO":
                    return GlobalConstants.QR_CODE_BORRADO;
                case "INACTIVO":
                    return GlobalConstants.QR_CODE_INACTIVO;
                case "ACTIVO":
                    break;
                default:
                    return GlobalConstants.QR_CODE_UNDETERMINED_STATUS;
            }
            if (ahoraLocal > ValidoHasta)
            {
                return GlobalConstants.QR_CODE_VENCIDO;
            }
            if (UsosPermitidos > 0 && Usos >= UsosPermitidos)
            {
                return GlobalConstants.QR_CODE_USADO;
            }
            if (ahoraLocal < ValidoDesde || (DiasAcceso & BitDia(ahoraLocal.DayOfWeek)) == 0 ||
                ahoraLocal.TimeOfDay < HoraDesde || ahoraLocal.TimeOfDay > HoraHasta)
            {
                return GlobalConstants.QR_CODE_FUERA_HORARIO;
            }
            return GlobalConstants.QR_CODE_VIGENTE;
        }

        public ResultadoInfoCodigoQR Resultado(Comunidad comunidad, int estatus)
        {
            const string formato = "dd/MM/yyyy H:mm:ss";
            return new ResultadoInfoCodigoQR
            {
                CodigoError = estatus,
                QR = QR,
                QREnc = QREnc,
                ClaveFracc = ClaveFracc,
                NombreFraccionamiento = comunidad.NombreFraccionamiento,
                ClaveCasaAutor = ClaveCasaAutor,
                NombreCasaAutor = comunidad.Propiedades.TryGetValue(ClaveCasaAutor, out var casa) ? casa.NombrePropiedad : null,
                StrValidoDesdeFechaLocal = ValidoDesde.ToString(formato, CultureInfo.InvariantCulture),
                StrValidoDesdeStrTimeZoneLocal = comunidad.ShortTimeZone,
                StrValidoHastaFechaLocal = ValidoHasta.ToString(formato, CultureInfo.InvariantCulture),
                StrValidoHastaStrTimeZoneLocal = comunidad.ShortTimeZone,
                NombreDescripcion = NombreDescripcion,
                CodTipoVisitante = CodTipoVisitante,
                StrTipoVisitante = StrTipoVisitante,
                TipoAccesoVisitante = TipoAccesoVisitante,
                Estatus = Estatus,
                DiasAcceso = DiasAcceso
            };
        }
    }
}
