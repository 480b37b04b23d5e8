/*
 * Carries a guard's record as a response: identity, device, names, two photo byte arrays and
 * status. It inherits RespuestaBasica, so it also carries CodigoError, MensajeError and ETag.
 */
namespace com.obmevel.SharedElementsNetCore.Containers
{
    public class GuardiaContainerResp : RespuestaBasica
    {
        public string IdGuardia { get; set; }
        public string IdDispositivo { get; set; }
        public string Nombre { get; set; }
        public string ApellidoPaterno { get; set; }
        public string ApellidoMaterno { get; set; }
        public string Corporacion { get; set; }
        public byte[] MiniFotoGuardia { get; set; }
        public byte[] FotoGuardia { get; set; }
        public string ValEnc { get; set; }
        public string TheDate { get; set; }
        public string Status { get; set; }
        public string Tabla { get; set; }
    }
}
