using System;
using System.Net.Http;

namespace com.obmevel.fenvimex.Network
{
    /// <summary>
    /// Thrown when the server answers a call with an HTTP error status. The message names the
    /// status ("Unauthorized" for 401, which makes ExecuteFunction log in again), and Response is
    /// the server's reply.
    /// </summary>
    public class MobileServiceInvalidOperationException : InvalidOperationException
    {
        public HttpRequestMessage Request { get; private set; }
        public HttpResponseMessage Response { get; private set; }

        public MobileServiceInvalidOperationException(string message, HttpRequestMessage request, HttpResponseMessage response)
            : base(message)
        {
            this.Request = request;
            this.Response = response;
        }
    }
}
