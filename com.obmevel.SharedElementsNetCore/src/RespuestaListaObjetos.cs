/*
 * Adds a typed collection to a basic response, for example List<PropiedadesContainer> with U =
 * PropiedadesContainer.
 */
using System.Collections.Generic;

namespace com.obmevel.SharedElementsNetCore.Containers
{
    public class RespuestaListaObjetos<T,U> : RespuestaBasica where T : ICollection<U>
    {
        public T ListaObjetos { get; set; }
    }
}
