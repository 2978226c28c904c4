using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DALLETRA.AddIns.Tests
{
    /// <summary>
    /// An HTTP server on 127.0.0.1 and a free port; each request is answered by the given function
    /// from the request itself, and its path and query are kept in order.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();
        private readonly Func<HttpListenerRequest, Tuple<int, string>> m_answer;
        private readonly Thread m_thread;

        public LocalServer(Func<HttpListenerRequest, Tuple<int, string>> answer)
        {
            // Binding to port 0 lets the system choose a free port; the probe is stopped so that
            // HttpListener can take that port for its prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            BaseAddress = "http://127.0.0.1:" + port + "/";
            m_answer = answer;
            m_listener.Prefixes.Add(BaseAddress);
            m_listener.Start();
            m_thread = new Thread(Serve) { IsBackground = true };
            m_thread.Start();
        }

        public string BaseAddress { get; private set; }

        public List<string> Requests { get; } = new List<string>();

        private void Serve()
        {
            // Dispose closes the listener, so GetContext throws and the thread ends through the
            // return below.
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                // Serve runs on its own thread while the test reads Requests, so every use of the
                // list must lock it.
                lock (Requests)
                {
                    Requests.Add(context.Request.Url.PathAndQuery);
                }

                var answer = m_answer(context.Request);
                var body = Encoding.UTF8.GetBytes(answer.Item2);
                context.Response.StatusCode = answer.Item1;
                // Setting the length before writing sends the body with a fixed length, so an
                // empty answer still closes the response.
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            m_listener.Close();
        }
    }
}
