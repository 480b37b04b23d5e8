using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace com.obmevel.fenvimex.DB
{
    /// <summary>
    /// A value created once by an asynchronous factory, on the first await; later awaits get the same
    /// task.
    /// </summary>
    public class AsyncLazy<T> : Lazy<Task<T>>
    {
        public AsyncLazy(Func<Task<T>> taskFactory) : base(() => Task.Run(taskFactory))
        {
        }

        public TaskAwaiter<T> GetAwaiter()
        {
            return Value.GetAwaiter();
        }
    }
}
