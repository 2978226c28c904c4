using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using DALLETRA.TransformFramework.Features.Counters;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Features.WebApis;
using HtmlAgilityPack;
using Xunit;
using static DALLETRA.TransformFramework.Features.Tests.ProjectRunner;

namespace DALLETRA.TransformFramework.Features.Tests
{
    /// <summary>
    /// Runs the web features against a small HTTP server on 127.0.0.1 that the test starts: GET
    /// /page serves HTML, DELETE /item succeeds with 204 and anything else is 404.
    /// </summary>
    public class WebApiTests : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();
        private readonly string m_base;

        public WebApiTests()
        {
            // A random port in 20000–39999 lowers the chance of two test instances clashing. Start
            // throws if the port is taken.
            int port = new Random().Next(20000, 40000);
            m_base = "http://127.0.0.1:" + port + "/";
            // HttpListener prefixes must end with '/'.
            m_listener.Prefixes.Add(m_base);
            m_listener.Start();
            // A background thread never keeps the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose closes the listener, and that ends this thread.
                try { context = m_listener.GetContext(); }
                catch (Exception) { return; }
                string path = context.Request.Url.AbsolutePath, method = context.Request.HttpMethod;
                if (method == "GET" && path == "/page")
                {
                    byte[] body = Encoding.UTF8.GetBytes("<html><body><p id='x'>hello</p></body></html>");
                    context.Response.StatusCode = 200;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                else if (method == "DELETE" && path == "/item")
                    context.Response.StatusCode = 204;
                else
                    context.Response.StatusCode = 404;
                // Closing sends the response; without it the client would wait until its timeout.
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            // Closing ends IsListening and wakes the blocked GetContext.
            m_listener.Close();
        }

        [Fact]
        public void HttpGet_ThenRootNodeOfThePage()
        {
            var project = new DataProject<string, HtmlNode>("P");
            var get = new HttpGetRequest("Get") { Timeout = 5000 };
            var root = new RootNodeAcquirer("Root");
            project.Add(get);
            project.Add(root);
            FromEntry(project, get, "URI");
            // URI is wired before Get, so the address is set when the request fires.
            FromEntry(project, get, "Get");
            Join(get, "Output", root, "HTML");
            ToExit(root, "RootNode", project);

            HtmlNode node = Assert.Single(Run(project, m_base + "page"));

            Assert.Equal("hello", node.Descendants("p").Single().InnerText);
        }

        [Fact]
        public void HttpDelete_SucceedsOrReportsTheStatus()
        {
            var project = new DataProject<string, object>("P");
            var delete = new HttpDeleteRequest("Delete") { Timeout = 5000 };
            var counter = new Counter("Succeeded");
            project.Add(delete);
            project.Add(counter);
            FromEntry(project, delete, "URI");
            FromEntry(project, delete, "Delete");
            Join(delete, "Succeeded", counter, "Increment");
            ToExit(counter, "Count", project);
            ToExit(delete, "Failed", project);

            // /item returns 204 and the counter sends 1. /missing returns 404, which Failed sends
            // as the status code.
            Assert.Equal(new object[] { 1, HttpStatusCode.NotFound }, Run(project, m_base + "item", m_base + "missing").ToArray());
        }
    }
}
