/*
 * T must be a collection of U, for example RespuestaListaObjetosV1<List<string>, string>.
 */
namespace com.ObmeVel.peldenoap.CommonElements.Containers
{
    using System.Collections.Generic;

    public class RespuestaListaObjetosV1<T, U> : RespuestaBasicaV1 where T : ICollection<U>
    {
        public T ListaObjetos { get; set; }
    }
}
