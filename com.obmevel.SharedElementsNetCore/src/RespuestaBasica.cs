/*
 * Forms the base of the response objects: an int error code, an error message, an ETag string and
 * a lazily created object.
 */
namespace com.obmevel.SharedElementsNetCore.Containers
{
    public class RespuestaBasica
    {
        private object ctrl;
        private int codigoError;
        private string mensaje;
        public string ETag { get; set; }
        /// <summary>
        /// Creates the object on the first read and returns that same instance on every later read;
        /// there is no setter.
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
        public RespuestaBasica()
        {
            // Every new response starts with ETag "X" until a caller sets another value.
            ETag = "X";
        }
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
