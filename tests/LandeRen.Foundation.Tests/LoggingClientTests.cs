/*
 * Tests LoggingClient.SaveLog against the local service that the shared fixture starts. Because
 * that service only writes each event to its console, success is checked both from the returned
 * tuple and from the fixture's captured output. Each console line carries the fixed tenant
 * "tenant-log". The tests cover sending, interceptors (including one that throws) and failure when
 * the base URL is null or unreachable.
 */
using LandeRen.Foundation.Common;
using LandeRen.Foundation.Logging;
using System;
using System.Collections.Generic;
using System.Net;
using Xunit;

namespace LandeRen.Foundation.Tests
{
    [Collection("LogService")]
    public class LoggingClientTests
    {
        private readonly LogServiceFixture service;
        private readonly RequestContext context = new RequestContext { TenantId = "tenant-log" };

        public LoggingClientTests(LogServiceFixture service)
        {
            this.service = service;
            // The base URL is restored for each test because the last test sets it to null and to
            // an unused port.
            LoggingClient.LoggingBaseUrl = service.BaseUrl;
        }

        private static EventMessagesModel Logs(params string[] messages)
        {
            return new EventMessagesModel { logs = new List<EventMessageModel>(Array.ConvertAll(messages, m => new EventMessageModel { level = "Info", message = m })) };
        }

        [Fact]
        public void SaveLog_SendsEachEvent()
        {
            var result = LoggingClient.SaveLog(context, Logs("first event", "second event"));

            Assert.True(result.Item1);
            Assert.Equal(HttpStatusCode.OK, result.Item2);
            // The output arrives asynchronously, as "[tenant] level: message"; WaitForOutput polls
            // it for up to 300 × 100 ms.
            Assert.True(service.WaitForOutput("[tenant-log] Info: first event"));
            Assert.True(service.WaitForOutput("[tenant-log] Info: second event"));
        }

        [Fact]
        public void Interceptors_ChangeWhatIsSent_FailuresAreSwallowed_AndUnregisteredOnesDoNotRun()
        {
            Interceptor failing = new Interceptor { OnLogs = logs => throw new InvalidOperationException() };
            int calls = 0;
            Interceptor changing = new Interceptor { OnLogs = logs => logs[0].message += " (intercepted " + ++calls + ")" };
            // Both interceptors are registered, one of them throwing; the save must still succeed
            // and carry the change, so the exception is swallowed.
            LoggingClient.RegisterInterceptor(failing);
            LoggingClient.RegisterInterceptor(changing);
            var intercepted = LoggingClient.SaveLog(context, Logs("to intercept"));
            LoggingClient.UnRegisterInterceptor(failing);
            LoggingClient.UnRegisterInterceptor(changing);
            var plain = LoggingClient.SaveLog(context, Logs("after unregister"));

            Assert.True(intercepted.Item1);
            Assert.True(service.WaitForOutput("to intercept (intercepted 1)"));
            Assert.True(plain.Item1);
            // One call in total proves the unregistered interceptor did not run on the second
            // save.
            Assert.Equal(1, calls);
        }

        [Fact]
        public void SaveLog_WithNullOrUnreachableBaseUrl_ReturnsServiceUnavailable()
        {
            // FreePort returns a port that has just been released, so nothing listens there; both
            // a null and an unreachable base URL must give false with ServiceUnavailable rather
            // than throw.
            foreach (string baseUrl in new[] { null, "http://127.0.0.1:" + LogServiceFixture.FreePort() })
            {
                LoggingClient.LoggingBaseUrl = baseUrl;

                var result = LoggingClient.SaveLog(context, Logs("never sent"));

                Assert.False(result.Item1);
                Assert.Equal(HttpStatusCode.ServiceUnavailable, result.Item2);
            }
        }
    }
}
