/*
 * Public counterpart of RespuestaBasicaContainer: the same ETag, Ctrl and CodigoError, with the
 * message exposed as MensajeError.
 */
namespace com.ObmeVel.peldenoap.CommonElements.Containers
{
    public class RespuestaBasicaV1
    {
        private object ctrl;

        public string ETag { get; set; }

        /// <summary>
        /// Lazily created on first read and reused after that. With no setter, callers cannot
        /// replace it.
        /// </summary>
        public object Ctrl
        {
            get
            {
                if (ctrl == null)
                {
                    ctrl = new object();
                }
                return ctrl;
            }
        }
    
        public RespuestaBasicaV1()
        {
            
            ETag = "X";
            
        }

        /// <summary>
        /// CodigoError starts at 0 and MensajeError at null, because the constructor sets only
        /// ETag.
        /// </summary>
        private int codigoError;

        private string mensaje;
        
        
        public string MensajeError
        {
            get
            {
                return mensaje;
            }
            set
            {
                mensaje = value;
            }
        }

        public int CodigoError
        {
            get
            {
                return codigoError;
            }
            set
            {
                codigoError = value;
            }
        }
    }
}
