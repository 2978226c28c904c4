using System;
using System.ComponentModel;
using System.Net;
using System.Security;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.WebApis
{
    /// <summary>Base class for features that use HTTP to invoke a Web [API].</summary>
    [Serializable]
    [FeatureCategory(typeof(TextResources), "Category_WebApis")]
    [FeatureConnectorDescription("UserName", typeof(TextResources), "FCD_WebRequestBase_UserName")]
    [FeatureConnectorDescription("Password", typeof(TextResources), "FCD_WebRequestBase_Password")]
    [FeatureConnectorDescription("Invoke", typeof(TextResources), "FCD_WebRequestBase_Invoke")]
    [FeatureConnectorDescription("NoResponse", typeof(TextResources), "FCD_WebRequestBase_NoResponse")]
    [FeatureConnectorDescription("Failed", typeof(TextResources), "FCD_WebRequestBase_Failed")]
    [FeatureConnectorDescription("URI", typeof(TextResources), "FCD_WebRequestBase_URI")]
    public abstract class WebRequestBase : ConnectorHost
    {
        /// <summary>
        /// Sockets are looked up lazily and not serialised, so after deserialisation they are
        /// resolved again on first use.
        /// </summary>
        [NonSerialized] private ISocket m_noResponseSocket;
        [NonSerialized] private ISocket m_failedSocket;
        /// <summary>
        /// Milliseconds, handed to HttpWebRequest.Timeout; 60000 is one minute.
        /// </summary>
        private int m_timeout = 60000;
        private string m_uri;
        private bool m_suppressErrors = true;
        private string m_userName;
        private string m_password;
        private bool m_useWebProxy;
        private string m_webProxyUri;

        /// <summary>Initializes a new instance of the <see cref="WebRequestBase"/> class.</summary>
        protected WebRequestBase() { }

        /// <summary>Initializes a new instance of the <see cref="WebRequestBase"/> class.</summary>
        /// <param name="name">The least qualified name of the object.</param>
        protected WebRequestBase(string name) : base(name) { }

        /// <summary>Adds the default plugs.</summary>
        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            // The plug delegates go through the virtual setters, so a URI arriving on a plug
            // reports an invalid value, while the property setter stays silent.
            AddPlug<string>("URI", SetUri);
            AddPlug<string>("UserName", SetUserName);
            AddPlug<string>("Password", SetPassword);
            // The plug name comes from the derived class, so each verb can label its trigger plug
            // differently.
            AddPlug("Invoke", InvokePlugUserName, Invoke);
        }

        /// <summary>Adds the default sockets.</summary>
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            AddSocket<string>("NoResponse");
            AddSocket<HttpStatusCode>("Failed");
        }

        /// <summary>Gets the name of the plug that triggers a invocation.</summary>
        protected abstract string InvokePlugUserName { get; }

        /// <summary>Gets the socket that sends the request URI when a response is not returned.</summary>
        protected ISocket NoResponseSocket { get { return m_noResponseSocket ?? (m_noResponseSocket = GetSocketByName("NoResponse")); } }

        /// <summary>Gets the socket that outputs the <see cref="HttpStatusCode"/> for failed web requests.</summary>
        protected ISocket FailedSocket { get { return m_failedSocket ?? (m_failedSocket = GetSocketByName("Failed")); } }

        /// <summary>Called when a response is returned from the Web [API].</summary>
        /// <param name="response">The response returned from the Web [API].</param>
        protected abstract void ProcessResponse(HttpWebResponse response);

        /// <summary>Gets the method (verb) that the <see cref="HttpWebRequest"/> will use to process the request.</summary>
        protected abstract string Method { get; }

        /// <summary>Gets or sets the time in milliseconds to wait for a response from the Web [API].</summary>
        /// <returns>
        /// The number of milliseconds to wait before the request times out. The default is 60000 milliseconds.
        /// </returns>
        [DefaultValue(60000)]
        [LocalizedDescription(typeof(TextResources), "LD_WebRequestBase_Timeout")]
        [LocalizedCategory(typeof(TextResources), "Category_Operation")]
        public int Timeout
        {
            get { return m_timeout; }
            set
            {
                // Zero is accepted; only negative values are rejected.
                if (value < 0)
                    throw new ArgumentOutOfRangeException();

                m_timeout = value;
            }
        }

        /// <summary>Gets or sets the URI to use to invoke the Web [API].</summary>
        /// <returns>
        /// A <see cref="string" /> that is the URI of a Web [API].
        /// </returns>
        [LocalizedDescription(typeof(TextResources), "LD_WebRequestBase_Uri")]
        [LocalizedCategory(typeof(TextResources), "Category_Operation")]
        public string Uri { get { return m_uri; } set { SetUri(value, ref m_uri, true, false); } }

        /// <summary>Sets the URI to use to invoke the Web [API]</summary>
        /// <param name="uri">The URI to use to invoke the Web [API]</param>
        protected virtual void SetUri(string uri)
        {
            SetUri(uri, ref m_uri, true, true);
        }

        /// <summary>Sets the URI to use during Web [API] invocations.</summary>
        /// <param name="uri">The URI to use to invoke the Web [API]</param>
        /// <param name="target">The property that stores the URI.</param>
        /// <param name="allowSecure">Whether or not HTTPS is allowed.</param>
        /// <param name="triggerErrorSocket">Whether or not a invalid URI should trigger an error socket.</param>
        private void SetUri(string uri, ref string target, bool allowSecure, bool triggerErrorSocket)
        {
            // Null or blank clears the stored value without validation or error.
            if (string.IsNullOrWhiteSpace(uri))
            {
                target = uri;
                return;
            }

            try
            {
                // Only absolute URIs pass; relative input or a parse failure drops to the
                // rejection path below and leaves the previous value unchanged.
                var url = new Uri(uri, UriKind.Absolute);
                if (IsHttpScheme(url.Scheme, allowSecure))
                {
                    target = uri;
                    return;
                }
            }
            catch { }

            // When no error is raised, an invalid value is ignored and the old value is kept.
            if (triggerErrorSocket)
                Throw(string.Format(TextResources.ErrMsg_InvalidUri, uri), true);
        }

        /// <summary>Determines whether the specified scheme is HTTP, or HTTPS if allowed.</summary>
        /// <param name="scheme">The URI scheme.</param>
        /// <param name="allowSecure">Whether or not HTTPS is allowed.</param>
        /// <returns><c>true</c> if the scheme is accepted; otherwise, <c>false</c>.</returns>
        private static bool IsHttpScheme(string scheme, bool allowSecure)
        {
            // Scheme compare is case-insensitive, so "HTTP" and "Https" are accepted too.
            scheme = scheme.ToLower();
            return scheme == "http" || (allowSecure && scheme == "https");
        }

        /// <summary>Gets or sets the name of the user to include in the authorisation header.</summary>
        [LocalizedDescription(typeof(TextResources), "LD_WebRequestBase_UserName")]
        [LocalizedCategory(typeof(TextResources), "Category_Operation")]
        public string UserName { get { return m_userName; } set { m_userName = value; } }

        /// <summary>Sets the user name.</summary>
        /// <param name="userName">The new user name.</param>
        protected virtual void SetUserName(string userName)
        {
            UserName = userName;
        }

        /// <summary>Gets or sets the password to include in the authorisation header.</summary>
        [LocalizedCategory(typeof(TextResources), "Category_Operation")]
        [LocalizedDescription(typeof(TextResources), "LD_WebRequestBase_Password")]
        public string Password { get { return m_password; } set { m_password = value; } }

        /// <summary>Sets the password.</summary>
        /// <param name="password">The new password.</param>
        protected virtual void SetPassword(string password)
        {
            Password = password;
        }

        /// <summary>Invokes the Web [API] using the defined HTTP verb.</summary>
        protected virtual void Invoke()
        {
            // If CreateWebRequest raises an error without halting, it returns null, and
            // GetResponse and request.RequestUri would then be reached with that null.
            HttpWebRequest request = CreateWebRequest();
            HttpWebResponse response = GetResponse(request);
            // A null response means a transport failure; the NoResponse socket receives the
            // request URI rather than a status code.
            if (response == null)
                TriggerSocket(NoResponseSocket, request.RequestUri.ToString());
            else
                ProcessResponse(response);
        }

        /// <summary>Creates the web request.</summary>
        /// <returns>The web request used to invoke the Web [API].</returns>
        private HttpWebRequest CreateWebRequest()
        {
            var uri = Uri;
            HttpWebRequest request;
            try
            {
                request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = Method;
                SetCredentials(request);
                // Each invocation opens a fresh connection and redirects are not followed, so a
                // 3xx status reaches ProcessResponse as is.
                request.KeepAlive = false;
                request.AllowAutoRedirect = false;
                request.Timeout = Timeout;
                request.Proxy = GetProxy();
            }
            catch (Exception ex)
            {
                Throw(TextResources.ErrMsg_InvalidWebRequest, ex, true);
                request = null;
            }
            return request;
        }

        /// <summary>Gets or sets whether or not to suppresses errors that occur while processing requests.</summary>
        [LocalizedDescription(typeof(TextResources), "LD_WebRequestBase_SuppressErrors")]
        [LocalizedCategory(typeof(TextResources), "Category_Behaviour")]
        public bool SuppressErrors { get { return m_suppressErrors; } set { m_suppressErrors = value; } }

        /// <summary>Sets the credentials.</summary>
        /// <param name="webRequest">The web request.</param>
        private void SetCredentials(HttpWebRequest webRequest)
        {
            // Credentials are only attached when a user name is present; a password alone is never
            // sent.
            var userName = UserName;
            if (!string.IsNullOrWhiteSpace(userName))
                webRequest.Credentials = new NetworkCredential(userName, Password);
        }

        /// <summary>
        ///     Gets or sets whether to use the proxy settings specified in a web.config, machine.config, 
        ///     or Browser settings file.
        /// </summary>
        [LocalizedDescription(typeof(TextResources), "LD_WebRequestBase_UseWebProxy")]
        [LocalizedCategory(typeof(TextResources), "Category_Operation")]
        public bool UseWebProxy { get { return m_useWebProxy; } set { m_useWebProxy = value; } }

        /// <summary>Gets or sets the proxy server's URI.</summary>
        [LocalizedDescription(typeof(TextResources), "LD_WebRequestBase_WebProxyUri")]
        [LocalizedCategory(typeof(TextResources), "Category_Operation")]
        public string WebProxyUri { get { return m_webProxyUri; } set { SetUri(value, ref m_webProxyUri, false, false); } }

        /// <summary>
        ///     Returns the proxy settings specified in a web.config, machine.config, or Browser
        ///     settings file.
        /// </summary>
        /// <returns>The proxy setting.</returns>
        private IWebProxy GetProxy()
        {
            // With UseWebProxy off, an empty WebProxy is used, which sends requests directly
            // instead of through the system default proxy.
            return UseWebProxy ? GetProxy(WebProxyUri) : new WebProxy();
        }

        /// <summary>Gets the specified URI.</summary>
        /// <param name="uri">The URI.</param>
        /// <returns>A web proxy for the specified URI.</returns>
        private static IWebProxy GetProxy(string uri)
        {
            IWebProxy proxy;
            // A blank proxy URI falls back to the configured default proxy.
            if (string.IsNullOrWhiteSpace(uri))
                proxy = WebRequest.DefaultWebProxy;
            else
                proxy = new WebProxy(uri);
            return proxy;
        }

        /// <summary>Gets the response from the Web [API].</summary>
        /// <param name="webRequest">The web request.</param>
        /// <returns>The HTTP response.</returns>
        private HttpWebResponse GetResponse(HttpWebRequest webRequest)
        {
            try
            {
                return (HttpWebResponse)webRequest.GetResponse();
            }
            catch (WebException ex)
            {
                // A ProtocolError still carries the server's response (for example 404 or 500), so
                // it is returned for status handling instead of being treated as no response.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                    return ex.Response as HttpWebResponse;

                // With SuppressErrors on, transport failures are only reported through the
                // NoResponse socket.
                if (!SuppressErrors)
                    Throw(TextResources.ErrMsg_FailedToGetResponse, ex, true);
                return null;
            }
            catch (Exception ex)
            {
                if (!SuppressErrors)
                    Throw(TextResources.ErrMsg_FailedToGetResponse, ex, true);
                return null;
            }
        }
    }
}
