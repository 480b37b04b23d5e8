/*
 * Extends AccesoManualContainerV1 with local date, time and time-zone strings and more string
 * fields. It inherits the image arrays, BorrarMemoriaImagenes and FechaAccesoUTC, so the local
 * fields sit beside the UTC one with nothing keeping them consistent.
 */
namespace com.ObmeVel.peldenoap.CommonElements.Containers
{
    public class RespuestaRegistrosBitacoraV1 : AccesoManualContainerV1
    {

        public string FechaLocal { get; set; }
        public string HoraLocal { get; set; }
        public string UsoHorarioLocal { get; set; }



        public string IDRegistro { get; set; }
        public string ModoRegistro { get; set; }
        public string CodigoFotografias { get; set; }
        public string CategoriaAcceso { get; set; }
        public string NombreCasa { get; set; }
        public string QR { get; set; }
        public string IdDispositivo { get; set; }
        public string TablaDispositivo { get; set; }
    }
}
