/*
 * Builds service URLs and posts JSON bodies to them through one shared HttpClient, blocking until
 * the whole answer is read. DoPost sends the tenant as a tenantId header and does not throw on an
 * error status. Instead it returns the success flag, the status, the body and, for a failed
 * status, an HttpClientException, so each caller decides whether to throw it or return it.
 */
using LandeRen.Foundation.Common;
using LandeRen.Foundation.Common.Web;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

namespace LandeRen.Foundation.HttpClient
{
    /// <summary>
    /// Builds service URLs and posts JSON bodies to them, synchronously.
    /// </summary>
    public static class HttpClientCoreUtility
    {
        private static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();

        public static string CreateEndpoint(string baseUrl, string servicePath, string action, ListDictionary paramList)
        {
            string endPoint = baseUrl + servicePath + "/" + action;
            if (paramList != null)
            {
                List<string> query = new List<string>();
                foreach (DictionaryEntry param in paramList)
                {
                    // Key and value are escaped separately, so a value of "a b&c" becomes
                    // "a%20b%26c" and cannot split the pair; Convert.ToString turns a null value
                    // into an empty string.
                    query.Add(Uri.EscapeDataString(param.Key.ToString()) + "=" + Uri.EscapeDataString(Convert.ToString(param.Value)));
                }
                endPoint += "?" + string.Join("&", query);
            }

            // A malformed base URL fails here; a null one is left for DoPost to fail on.
            return baseUrl == null ? endPoint : new Uri(endPoint).AbsoluteUri;
        }

        public static Tuple<bool, HttpStatusCode, string, HttpClientException> DoPost(RequestContext requestContext, AllServiceTypes serviceType, string endPoint, object body)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, endPoint);
            request.Headers.Add("tenantId", requestContext.TenantId);
            request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

            // Transport failures throw to the caller.
            using (HttpResponseMessage response = client.Send(request))
            {
                string content = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
                // Only a 2xx status counts as success; for any other status, the body already read
                // becomes the exception's message.
                HttpClientException error = response.IsSuccessStatusCode ? null : new HttpClientException(response.StatusCode, content);
                return new Tuple<bool, HttpStatusCode, string, HttpClientException>(response.IsSuccessStatusCode, response.StatusCode, content, error);
            }
        }
    }
}
