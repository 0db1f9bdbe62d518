using System.Net;

namespace LandeRen.Foundation.HttpClient
{
    /// <summary>
    /// An error status and body returned by a post, handed back in the result tuple.
    /// </summary>
    public class HttpClientException : HttpResponseException
    {
        public HttpClientException(HttpStatusCode statusCode, string message)
            : base(statusCode, message)
        {
        }

        public HttpResponseException ToHttpResponseException()
        {
            return new HttpResponseException(StatusCode, Message);
        }
    }
}
