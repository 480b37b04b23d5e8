/*
 * Base for the Respuesta*Container responses: an ETag that starts as "X", an error code and
 * message, and a lazily created Ctrl object.
 */
using System;


namespace com.ObmeVel.peldenoap.CommonElements.Containers
{
    
    public class RespuestaBasicaContainer
    {
        private object ctrl;

        

        public String ETag { get; set; }

        /// <summary>
        /// Created on the first read, and the same instance is returned afterwards. There is no
        /// setter.
        /// </summary>
        public Object Ctrl
        {
            get
            {
                if(ctrl == null)
                {
                    ctrl = new object();
                }
                return ctrl;
            }
        }

        /// <summary>
        /// Internal, and there is no other constructor, so only code in this assembly can construct
        /// or subclass this type.
        /// </summary>
        internal RespuestaBasicaContainer()
        {
            
            ETag = "X";
            
        }

        private int codigoError;

        private string mensaje;
        
        
        public string Mensaje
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
