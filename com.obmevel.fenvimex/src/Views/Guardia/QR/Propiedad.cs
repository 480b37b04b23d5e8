/*
 * Holds a name and two integer values as settable properties, without any validation.
 */
using System;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    public class Propiedad
    {
        public String Nombre { get; set; }
        public int Codigo { get; set; }
        public int Estatus { get; set; }
    }
}
