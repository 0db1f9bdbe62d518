using LandeRen.Foundation.Audit;
using LandeRen.Foundation.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace LandeRen.Foundation.Tests
{
    /// <summary>
    /// Starts the stand-in service (stubs/LogService, built beside this project) on a free loopback
    /// port and keeps what it writes to its console. The clients' base URLs and interceptor lists
    /// are static, so all tests share one collection and never run in parallel.
    /// </summary>
    public class LogServiceFixture : IDisposable
    {
        private readonly Process process;
        private readonly List<string> output = new List<string>();

        public LogServiceFixture()
        {
            BaseUrl = "http://127.0.0.1:" + FreePort();
            string dll = Path.Combine(AppContext.BaseDirectory.Replace(Path.Combine("tests", "LandeRen.Foundation.Tests"), Path.Combine("stubs", "LogService")), "LogService.dll");
            process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {BaseUrl}") { RedirectStandardOutput = true });
            process.OutputDataReceived += (sender, e) =>
            {
                lock (output)
                {
                    output.Add(e.Data);
                }
            };
            process.BeginOutputReadLine();
            if (!WaitForOutput("Now listening on"))
            {
                throw new InvalidOperationException("The stand-in service did not start.");
            }
        }

        public string BaseUrl { get; }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public bool WaitForOutput(string text)
        {
            for (int i = 0; i < 300; i++)
            {
                lock (output)
                {
                    if (output.Exists(line => line != null && line.Contains(text)))
                    {
                        return true;
                    }
                }
                Thread.Sleep(100);
            }
            return false;
        }

        public void Dispose()
        {
            process.Kill();
        }
    }

    /// <summary>
    /// An interceptor for either client, doing what the test gives it.
    /// </summary>
    public class Interceptor : LoggingClient.ILogInterceptor, AuditClient.IAuditInterceptor
    {
        public Action<List<EventMessageModel>> OnLogs;
        public Action<List<AuditModel>> OnAudits;

        public void BeforeSave(List<EventMessageModel> logEvents)
        {
            OnLogs(logEvents);
        }

        public void BeforeSave(List<AuditModel> events)
        {
            OnAudits(events);
        }
    }

    [CollectionDefinition("LogService")]
    public class LogServiceCollection : ICollectionFixture<LogServiceFixture>
    {
    }
}
