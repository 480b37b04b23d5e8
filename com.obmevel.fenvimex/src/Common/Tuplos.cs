/*
 * Pairs two values of independent types T and U in settable properties.
 */
namespace com.obmevel.fenvimex.Common
{
    public class Tuplos<T,U>
    {
        public T InternalObject1 { get; set; }
        public U InternalObject2 { get; set; }

        /// <summary>
        /// Starts both at their type defaults, so null for reference types.
        /// </summary>
        public Tuplos()
        {
            this.InternalObject1 = default(T);
            this.InternalObject2 = default(U);
        }
    }
}
