using System;
using System.Net;

namespace LandeRen.Foundation.HttpClient
{
    /// <summary>
    /// An error status and body returned by a post, handed back in the result tuple.
    /// </summary>
    public class HttpClientException : Exception
    {
        public HttpClientException(HttpStatusCode statusCode, string message)
            : base(message)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }

        public HttpResponseException ToHttpResponseException()
        {
            return new HttpResponseException(StatusCode, Message);
        }
    }
}
