// Stand-in for the back-end web service: the guards of each device.
using com.obmevel.SharedElementsNetCore.Containers;
using com.obmevel.SharedElementsNetCore.Global;

namespace fenvimex.Server
{
    /// <summary>
    /// The guards of each device, kept under the id the app gives them. Every call names the
    /// device's table (from its login); another table gets 2022.
    /// </summary>
    public static class Guardias
    {
        public const int MaximoGuardias = 15;

        public record ArgsTabla(string Tabla);
        public record ArgsGuardia(GuardiaContainerResp Guardia);
        public record ArgsBorrar(string IdGuardia, string Tabla);

        public static void Map(WebApplication app, Estado estado)
        {
            // The list carries the thumbnails only; none at all is -2.
            Api.Map<ArgsTabla>(app, estado, "CargarDatosGuardias", (a, dispositivo) =>
            {
                if (a.Tabla != dispositivo.Tabla)
                {
                    return new Respuesta(GlobalConstants.INVALID_TABLE_VALUE);
                }
                var lista = dispositivo.Guardias.Select(g => new { g.IdGuardia, g.Nombre, g.ApellidoPaterno, g.ApellidoMaterno, g.Corporacion, g.MiniFotoGuardia }).ToList();
                return new Respuesta(lista.Count == 0 ? GlobalConstants.NO_DATA_FOUND : GlobalConstants.OK, lista);
            });

            // A known id replaces that guard; a new one needs room under the limit.
            Api.Map<ArgsGuardia>(app, estado, "RegistrarGuardia", (a, dispositivo) =>
            {
                var guardia = a.Guardia;
                if (guardia.Tabla != dispositivo.Tabla)
                {
                    return new Respuesta(GlobalConstants.INVALID_TABLE_VALUE);
                }
                if (string.IsNullOrEmpty(guardia.IdGuardia))
                {
                    return new Respuesta(GlobalConstants.INVALID_INPUT_PARAMETER);
                }
                int indice = dispositivo.Guardias.FindIndex(g => g.IdGuardia == guardia.IdGuardia);
                if (indice < 0 && dispositivo.Guardias.Count >= MaximoGuardias)
                {
                    return new Respuesta(GlobalConstants.MAXIMUM_NUMBER_ACTIVE_RECORDS_REACHED);
                }
                guardia.IdDispositivo = dispositivo.IdDispositivo;
                if (indice < 0)
                {
                    dispositivo.Guardias.Add(guardia);
                }
                else
                {
                    dispositivo.Guardias[indice] = guardia;
                }
                return new Respuesta(GlobalConstants.OK, guardia.IdGuardia);
            });

            Api.Map<ArgsBorrar>(app, estado, "BorrarGuardia", (a, dispositivo) =>
            {
                if (a.Tabla != dispositivo.Tabla)
                {
                    return new Respuesta(GlobalConstants.INVALID_TABLE_VALUE);
                }
                return dispositivo.Guardias.RemoveAll(g => g.IdGuardia == a.IdGuardia) == 0
                    ? new Respuesta(GlobalConstants.ERROR_CANT_DELETE_DATA)
                    : new Respuesta(GlobalConstants.OK, a.IdGuardia);
            });
        }
    }
}
