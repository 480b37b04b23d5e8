// Stand-in for the phone's UI thread: one thread runs, in order, whatever the app posts to the main
// thread and every continuation of its awaits; the text screen runs its commands there and waits until
// the app is idle. Without a loop (tests that call the app directly) main-thread calls run in place.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace fenvimex.Host
{
    public sealed class MainThreadLoop : SynchronizationContext, IDisposable
    {
        readonly BlockingCollection<(SendOrPostCallback callback, object state)> cola =
            new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread hilo;
        int operaciones;
        int ejecutando;
        long ultimaActividad;

        /// <summary>
        /// The loop that Device.BeginInvokeOnMainThread posts to; null when main-thread calls run in place.
        /// </summary>
        public static MainThreadLoop Active { get; private set; }

        public MainThreadLoop()
        {
            hilo = new Thread(Correr) { IsBackground = true, Name = "main" };
            hilo.Start();
            Active = this;
        }

        public bool IsLoopThread => Thread.CurrentThread == hilo;

        void Correr()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in cola.GetConsumingEnumerable())
            {
                Interlocked.Exchange(ref ejecutando, 1);
                try
                {
                    callback(state);
                }
                catch (Exception e)
                {
                    // An async void method that throws ends here, as on the phone's looper; the phone
                    // would close the app, the host shows it and goes on.
                    HostPlatform.ReportCrash(e);
                }
                finally
                {
                    Interlocked.Exchange(ref ultimaActividad, Environment.TickCount64);
                    Interlocked.Exchange(ref ejecutando, 0);
                }
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Exchange(ref ultimaActividad, Environment.TickCount64);
            try
            {
                cola.Add((d, state));
            }
            catch (InvalidOperationException)
            {
                // The phone is switched off (Dispose): what the app still had pending is dropped.
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsLoopThread)
            {
                d(state);
                return;
            }
            Invoke(() => { d(state); return true; });
        }

        public override SynchronizationContext CreateCopy() => this;

        // Async void methods (the app's commands and handlers) count themselves here while they run.
        public override void OperationStarted() => Interlocked.Increment(ref operaciones);

        public override void OperationCompleted() => Interlocked.Decrement(ref operaciones);

        /// <summary>
        /// Runs the function on the loop thread and returns its result (its exception is rethrown here).
        /// </summary>
        public T Invoke<T>(Func<T> funcion)
        {
            if (IsLoopThread)
                return funcion();
            T resultado = default;
            Exception error = null;
            using (var hecho = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try { resultado = funcion(); }
                    catch (Exception e) { error = e; }
                    finally { hecho.Set(); }
                }, null);
                hecho.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            return resultado;
        }

        /// <summary>
        /// Waits until nothing is queued or running and no async void operation is pending (or the app
        /// waits for the user, e.g. on an alert, then for five quiet times), for a quiet time in a row;
        /// gives up after the limit.
        /// Returns false when it gave up.
        /// </summary>
        public bool WaitIdle(Func<bool> esperaAlUsuario, TimeSpan quieto, TimeSpan limite)
        {
            long fin = Environment.TickCount64 + (long)limite.TotalMilliseconds;
            while (Environment.TickCount64 < fin)
            {
                bool operando = Volatile.Read(ref operaciones) > 0;
                bool ocupado = cola.Count > 0 || Volatile.Read(ref ejecutando) == 1 || (operando && !esperaAlUsuario());
                // An operation still running beside a pending alert may wait for the alert or for something
                // else: it gets a longer quiet time before the loop is taken as idle.
                double necesario = operando ? 5 * quieto.TotalMilliseconds : quieto.TotalMilliseconds;
                if (!ocupado && Environment.TickCount64 - Interlocked.Read(ref ultimaActividad) >= necesario)
                    return true;
                Thread.Sleep(10);
            }
            return false;
        }

        public void Dispose()
        {
            if (Active == this)
                Active = null;
            cola.CompleteAdding();
        }
    }
}
