using System;
using System.Net;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.WebApis
{
    /// <summary>Invokes a Web [API] using HTTP-DELETE.</summary>
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_HttpDeleteRequest", DescriptionKey = "Description_HttpDeleteRequest")]
    [FeatureConnectorDescription("Succeeded", typeof (TextResources), "FCD_HttpDeleteRequest_Succeeded")]
    public class HttpDeleteRequest : WebRequestBase
    {
        /// <summary>
        /// Cached socket reference, looked up again after deserialisation.
        /// </summary>
        [NonSerialized]
        private ISocket m_succeededSocket;

        /// <summary>Initializes a new instance of the <see cref="HttpDeleteRequest"/> class.</summary>
        public HttpDeleteRequest()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="HttpDeleteRequest"/> class.</summary>
        /// <param name="name">The least qualified name of the object.</param>
        public HttpDeleteRequest(string name) : base(name)
        {
        }

        /// <summary>Adds the default sockets.</summary>
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            // Succeeded carries no value; Failed, from the base class, carries the status code.
            AddSocket("Succeeded");
        }

        /// <summary>Gets the socket that signals a successful web request.</summary>
        protected ISocket SucceededSocket
        {
            get { return m_succeededSocket ?? (m_succeededSocket = GetSocketByName("Succeeded")); }
        }

        /// <summary>Gets the name of the plug that triggers a invocation.</summary>
        protected override string InvokePlugUserName
        {
            get { return "Delete"; }
        }

        /// <summary>Gets the method the <see cref="WebRequest"/> will use to process the request.</summary>
        protected override string Method
        {
            get { return "DELETE"; }
        }

        /// <summary>Called when a response is returned from the Web [API].</summary>
        /// <param name="response">The response returned from the Web [API].</param>
        protected override void ProcessResponse(HttpWebResponse response)
        {
            var statusCode = response.StatusCode;
            // No body is read, so the response is closed to release its connection.
            response.Close();
            switch (statusCode)
            {
                // 200, 202 and 204 count as success for DELETE; every other status, including
                // redirects, goes to Failed.
                case HttpStatusCode.OK:
                case HttpStatusCode.Accepted:
                case HttpStatusCode.NoContent:
                    TriggerSocket(SucceededSocket);
                    break;
                default:
                    TriggerSocket(FailedSocket, statusCode);
                    break;
            }
        }
    }
}
