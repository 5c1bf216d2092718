/*
 * Provides a disposable local HTTP server. The constructor picks a free port, starts an
 * HttpListener on it and runs a background thread that hands each request to the given handler,
 * then closes the response. Two factories build handlers: one serves a byte body, the other only
 * sets a status code. The assembly attribute turns off parallel test runs, so servers and the
 * shared temp folders are never used by two tests at once.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ADLDownload.Tests
{
    /// <summary>
    /// An HttpListener on 127.0.0.1 and a free port; each request goes to the handler given.
    /// </summary>
    internal sealed class TestServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public readonly string Url;

        public TestServer(Action<HttpListenerContext> handle)
        {
            // Binding to port 0 makes the system pick a free port, whose number is read and
            // released for the HttpListener to take.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = string.Format("http://127.0.0.1:{0}/", ((IPEndPoint)probe.LocalEndpoint).Port);
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    // GetContext throws once Dispose closes the listener, or a handler may throw;
                    // either way the empty catch ends the loop. The thread is a background thread,
                    // so it cannot keep the process alive.
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        handle(context);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public static Action<HttpListenerContext> Serving(byte[] body)
        {
            return context =>
            {
                // The length is set for HEAD too, so a HEAD sees the same Content-Length as a GET,
                // only without the body.
                context.Response.ContentLength64 = body.Length;
                if (context.Request.HttpMethod != "HEAD")
                {
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
            };
        }

        public static Action<HttpListenerContext> Answering(int status)
        {
            return context => context.Response.StatusCode = status;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
