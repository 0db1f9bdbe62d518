/*
 * Sends a batch of log events to the logging service after handing it to any registered
 * interceptors. SaveLog copies the shared interceptor list under its lock, calls each BeforeSave
 * on the event list, then posts the whole message to the savelog endpoint built from
 * LoggingBaseUrl. Interceptor errors are swallowed, and exceptions from the post come back as a
 * failed result rather than being thrown.
 */
using LandeRen.Foundation.Common;
using LandeRen.Foundation.HttpClient;
using LandeRen.Foundation.Logging.Http.Common;
using System;
using System.Collections.Generic;
using System.Net;

namespace LandeRen.Foundation.Logging
{
    public class LoggingClient
    {
        public static string LoggingBaseUrl { get; set; }

        protected static List<ILogInterceptor> interceptors = new List<ILogInterceptor>();

        public interface ILogInterceptor
        {
            void BeforeSave(List<EventMessageModel> logEvents);
        }

        public static Tuple<bool, HttpStatusCode, string, HttpClientException> SaveLog(RequestContext requestContext, EventMessagesModel msg)
        {
            // Copying under the lock means registrations made during the loop cannot change the
            // list being iterated.
            ILogInterceptor[] current;
            lock (interceptors)
            {
                current = interceptors.ToArray();
            }
            foreach (var interceptor in current)
            {
                // An exception from one interceptor is ignored, so the remaining interceptors and
                // the post still run.
                try
                {
                    interceptor.BeforeSave(msg.logs);
                }
                catch (Exception)
                {
                }
            }

            Tuple<bool, HttpStatusCode, string, HttpClientException> response = null;
            string endPoint = HttpClientCoreUtility.CreateEndpoint(LoggingBaseUrl, ServiceEndPoints.LOGGING_SERVICE_URL, "savelog", null);

            try
            {
                response = HttpClientCoreUtility.DoPost(requestContext, LoggingServiceType.LOGGING_SERVICE, endPoint, msg);
            }
            catch (Exception e)
            {
                // Callers get false and ServiceUnavailable, with the exception message in the
                // string slot.
                response = new Tuple<bool, HttpStatusCode, string, HttpClientException>(false, HttpStatusCode.ServiceUnavailable, e.Message, null);//HttpStatusCode represents a problem here so do not log
            }
            return response;
        }

        public static void RegisterInterceptor(ILogInterceptor interceptor)
        {
            if (interceptor == null)
            {
                throw new ArgumentException("interceptor cannot be null", "interceptor");
            }
            lock (interceptors)
            {
                interceptors.Add(interceptor);
            }
        }

        /// <summary>
        /// Removing an interceptor that was never registered leaves the list unchanged.
        /// </summary>
        public static void UnRegisterInterceptor(ILogInterceptor interceptor)
        {
            lock (interceptors)
            {
                interceptors.Remove(interceptor);
            }
        }
    }
}
