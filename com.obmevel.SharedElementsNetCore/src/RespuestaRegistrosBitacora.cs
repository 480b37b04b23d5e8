/*
 * Describes one log entry. It extends AccesoManualContainer with local date, time and time-zone
 * strings plus record, QR and device fields. It does not derive from RespuestaBasica, so it has no
 * error code.
 */
namespace com.obmevel.SharedElementsNetCore.Containers
{
    public class RespuestaRegistrosBitacora : AccesoManualContainer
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
