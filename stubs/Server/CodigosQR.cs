// Stand-in for the back-end web service: the QR look-up.
using com.obmevel.SharedElementsNetCore.Global;

namespace fenvimex.Server
{
    /// <summary>
    /// QR look-up: the invitation whose QREnc is the scanned text, with its status computed now.
    /// </summary>
    public static class CodigosQR
    {
        public record ArgsToken(string Token);

        public static void Map(WebApplication app, Estado estado)
        {
            // Unknown text is 2015, a community the device does not serve 2001, and a text held by
            // more than one invitation 2004 (with the first one's data).
            Api.Map<ArgsToken>(app, estado, "GetQrInfo", (a, dispositivo) =>
            {
                var encontradas = estado.Invitaciones.Where(i => i.QREnc == a.Token).ToList();
                if (encontradas.Count == 0)
                {
                    return new Respuesta(GlobalConstants.INVALID_ENCRYPTED_VALUE);
                }
                var invitacion = encontradas[0];
                if (!dispositivo.Fraccionamientos.Contains(invitacion.ClaveFracc))
                {
                    return new Respuesta(GlobalConstants.DEVICE_DOESNOT_HAVE_ACCESS_TO_FRACC);
                }
                var comunidad = estado.BuscarComunidad(invitacion.ClaveFracc);
                int estatus = encontradas.Count > 1
                    ? GlobalConstants.QR_CODE_FOUND_MULTIPLE_TIMES
                    : invitacion.CalcularEstatus(estado.HoraLocal(comunidad, DateTime.UtcNow));
                return new Respuesta(estatus, invitacion.Resultado(comunidad, estatus));
            });
        }
    }
}
