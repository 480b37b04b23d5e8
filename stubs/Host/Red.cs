// Stand-in for the phone's radio: the server stand-in runs on this machine, so without this a phone
// with no network (DeviceOptions.NoNetwork, the 'red' command) would still reach it. While the phone
// has no network, every HTTP request the process sends fails as it does on a phone without one.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using Xamarin.Essentials;

namespace fenvimex.Host
{
    class Red : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static IDisposable suscripcion;

        /// <summary>
        /// Listens to the requests HttpClient is about to send (its diagnostic events), once per process.
        /// </summary>
        public static void Conectar()
        {
            suscripcion = suscripcion ?? DiagnosticListener.AllListeners.Subscribe(new Red());
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this, evento => evento == "System.Net.Http.Request");
        }

        public void OnNext(KeyValuePair<string, object> evento)
        {
            if (DeviceState.NetworkAccess != NetworkAccess.Internet)
                throw new HttpRequestException("Network is unreachable");
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
