/*
 * Performs an HTTP GET through WebRequestBase and turns the response into an output. The body of a
 * 200 reply is read fully as text and sent on the Output socket. Any other status code is sent on
 * the base's Failed socket. The invoke plug is named Get and the request method is GET.
 */
using System;
using System.Net;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.WebApis
{
    [Serializable]
    [FeatureConnectorDescription("Output", typeof(TextResources), "FCD_HttpGetRequest_Output")]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true,
        TemplateNameKey = "Template_HttpGetRequest",
        DescriptionKey = "Description_HttpGetRequest")]
    public class HttpGetRequest : WebRequestBase
    {
        [NonSerialized]
        private ISocket m_outputSocket;


        public HttpGetRequest()
        {
        }

        public HttpGetRequest(string name) : base(name)
        {
        }


        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();

            AddSocket<string>("Output");
        }

        /// <summary>
        /// Looked up by name on first use and cached. The cache is not serialized, so it is rebuilt
        /// after deserialization.
        /// </summary>
        protected ISocket OutputSocket
        {
            get { return m_outputSocket ?? (m_outputSocket = GetSocketByName("Output")); }
        }


        protected override string InvokePlugUserName
        {
            get { return "Get"; }
        }

        protected override string Method
        {
            get { return "GET"; }
        }


        protected override void ProcessResponse(HttpWebResponse response)
        {
            // Only exactly 200 counts as success. Other 2xx codes, such as 204, go to the Failed
            // socket with their status code.
            HttpStatusCode statusCode = response.StatusCode;

            // 200 OK.
            if (statusCode == HttpStatusCode.OK)
            {
                string responseText = null;
                // Disposing the reader also disposes the response stream. StreamReader reads UTF-8
                // by default and switches encoding if the body starts with a byte order mark.
                using (var responseStream = response.GetResponseStream())
                {
                    using (var sr = new System.IO.StreamReader(responseStream))
                    {
                        responseText = sr.ReadToEnd();
                    }
                }

                // The socket fires after the streams are closed, so receivers get the complete
                // body as one string.
                TriggerSocket(OutputSocket, responseText);
            }
            else
            {
                // Not 200.
                response.Close();
                TriggerSocket(FailedSocket, statusCode);
            }
        }
    }
}
