using System;
using System.Net;

namespace LandeRen.Foundation.HttpClient
{
    /// <summary>
    /// An error status given by the service, as thrown to the clients' callers.
    /// </summary>
    public class HttpResponseException : Exception
    {
        public HttpResponseException(HttpStatusCode statusCode, string message)
            : base(message)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }
}
