/*
 * Describes one property: an id, a name and an int arrears status, with defaults that mark an
 * unset record.
 */
using System.Diagnostics.CodeAnalysis;

namespace com.obmevel.SharedElementsNetCore.Containers
{
    public class PropiedadesContainer
    {
        public int IDPropiedad    { get; set; }
        public string NombrePropiedad { get; set; }
        public int EstatusMorosidad { get; set; }

        public PropiedadesContainer()
        {            
            // Sets -1 so an unassigned record can be told apart from a real id of 0.
            IDPropiedad = -1;
            NombrePropiedad = null;
            EstatusMorosidad = 0;
        }

    }

}
