// Stand-in for the back-end web service: the access log's pages and a record's photos.
using System.Text.Json;
using com.obmevel.SharedElementsNetCore.Containers;
using com.obmevel.SharedElementsNetCore.Global;

namespace fenvimex.Server
{
    /// <summary>
    /// The access log as the Bitácora tab reads it: pages of the records of a community, newest
    /// first, and the photos of one record by its photos code. Every call names the device's table
    /// (from its login); another table gets 2022.
    /// </summary>
    public static class Bitacora
    {
        public const int RegistrosPorPagina = 20;

        /// <summary>
        /// TipoFiltro is the app's TipoFiltroEnum: 0 none, 1 plates, 2 card number, 3 unit
        /// (ValorFiltro its IDPropiedad); TipoAcceso "" for all, else "ENTRADA" or "SALIDA".
        /// </summary>
        public record ArgsRegistros(string Tabla, string ClaveFracc, int NumPagina, int TipoFiltro, string ValorFiltro, string TipoAcceso);
        public record ArgsFotografias(string Tabla, string CodigoFotografias);

        public static void Map(WebApplication app, Estado estado)
        {
            // Page NumPagina (from 1) without the photos; an empty page is -2.
            Api.Map<ArgsRegistros>(app, estado, "ObtenerRegistrosBitacora", (a, dispositivo) =>
            {
                if (a.Tabla != dispositivo.Tabla)
                {
                    return new Respuesta(GlobalConstants.INVALID_TABLE_VALUE);
                }
                if (!dispositivo.Fraccionamientos.Contains(a.ClaveFracc))
                {
                    return new Respuesta(GlobalConstants.DEVICE_DOESNOT_HAVE_ACCESS_TO_FRACC);
                }
                if (a.NumPagina < 1 || a.TipoFiltro < 0 || a.TipoFiltro > 3)
                {
                    return new Respuesta(GlobalConstants.INVALID_INPUT_PARAMETER);
                }
                var pagina = estado.Bitacora
                    .Where(r => r.ClaveFracc == a.ClaveFracc && Cumple(r, a))
                    .Reverse()
                    .Skip((a.NumPagina - 1) * RegistrosPorPagina)
                    .Take(RegistrosPorPagina)
                    .Select(SinFotografias)
                    .ToList();
                return new Respuesta(pagina.Count == 0 ? GlobalConstants.NO_DATA_FOUND : GlobalConstants.OK,
                    new RespuestaListaObjetos<List<RespuestaRegistrosBitacora>, RespuestaRegistrosBitacora> { ListaObjetos = pagina });
            });

            // The record with its photos, from the device's communities; none is -2.
            Api.Map<ArgsFotografias>(app, estado, "ObtenerFotografiasBitacora", (a, dispositivo) =>
            {
                if (a.Tabla != dispositivo.Tabla)
                {
                    return new Respuesta(GlobalConstants.INVALID_TABLE_VALUE);
                }
                var registro = estado.Bitacora.LastOrDefault(r => !string.IsNullOrEmpty(a.CodigoFotografias) &&
                    r.CodigoFotografias == a.CodigoFotografias && dispositivo.Fraccionamientos.Contains(r.ClaveFracc));
                return registro == null ? new Respuesta(GlobalConstants.NO_DATA_FOUND) : new Respuesta(GlobalConstants.OK, registro);
            });
        }

        /// <summary>
        /// Plates match ignoring case; the card number exactly; a unit when the record visits it.
        /// </summary>
        private static bool Cumple(RespuestaRegistrosBitacora r, ArgsRegistros a)
        {
            bool criterio = a.TipoFiltro switch
            {
                1 => string.Equals(r.Placas, a.ValorFiltro, StringComparison.OrdinalIgnoreCase),
                2 => r.NumTarjeton == a.ValorFiltro,
                3 => r.ClavePropiedadesVisitar != null && int.TryParse(a.ValorFiltro, out int casa) && r.ClavePropiedadesVisitar.ContainsKey(casa),
                _ => true
            };
            return criterio && (string.IsNullOrEmpty(a.TipoAcceso) || r.CategoriaAcceso == a.TipoAcceso);
        }

        private static RespuestaRegistrosBitacora SinFotografias(RespuestaRegistrosBitacora r)
        {
            var copia = JsonSerializer.Deserialize<RespuestaRegistrosBitacora>(JsonSerializer.Serialize(r));
            copia.BorrarMemoriaImagenes();
            return copia;
        }
    }
}
