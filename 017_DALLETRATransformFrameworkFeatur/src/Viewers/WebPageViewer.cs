using System;
using System.ComponentModel;
using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.FrameworkToolkit.Wpf.Services;
using DALLETRA.FrameworkToolkit.Wpf.Services.Contracts;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.Viewers
{
    /// <summary>  
    /// When executed, displays the web page at the location provided by 
    /// <see cref="Source"/> to the user.
    /// </summary>
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_WebPageViewer",
        DescriptionKey = "Description_WebPageViewer")]
    [FeatureConnectorDescription("Show", typeof(TextResources), "FCD_WebPageViewer_Show")]
    [FeatureConnectorDescription("InvalidUri", typeof(TextResources), "FCD_WebPageViewer_InvalidUri")]
    [FeatureCategory(typeof(TextResources), "Category_Viewers")]
    public class WebPageViewer : WindowBase, IUriSource
    {
        /// <summary>
        /// The <see cref="ISocket"/> instance to output the invalid URI
        /// through.
        /// </summary>
        [NonSerialized] 
        private ISocket m_invalidUriSocket;

        /// <summary>
        /// The <see cref="IWebPageViewerManager"/>.
        /// </summary>
        [NonSerialized]
        private volatile IWebPageViewerManager m_manager;

        /// <summary>
        /// The optional URI of the website to view.
        /// </summary>
        [NonSerialized]
        private Uri m_source;

        /// <summary>
        /// Initialises a new unnamed instance of the <see cref="WebPageViewer"/> class.
        /// </summary>
        public WebPageViewer() { }

        /// <summary>
        /// Initialises a new instance of the <see cref="WebPageViewer"/> class.
        /// </summary>
        /// <param name="name">
        /// A <see cref="String"/> representing the new instance's name.
        /// </param>
        public WebPageViewer(String name)
            : base(name) { }

        /// <summary>
        /// Occurs after the <see cref="Source"/> value has been changed.
        /// </summary>
        public event EventHandler SourceChanged;

        /// <summary>
        /// <para>
        /// Adds plugs to the <see cref="Transform"/>.
        /// </para>
        /// <para>
        /// An asynchronous event in <see cref="Transform"/> will raise <see cref="AddDefaultPlugs"/>.
        /// </para>
        /// </summary>
        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            AddPlug<String>("Show", Show);
        }

        /// <summary>
        /// <para>Initialises the <see cref="Transform" />'s default sockets.</para>
        /// <para>
        /// An asynchronous event in <see cref="Transform" /> will raise
        /// <see cref="M:AddDefaultSockets" />.
        /// </para>
        /// </summary>
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            AddSocket<String>("InvalidUri");
        }

        /// <summary>
        /// Returns the backing field for the <see cref="ISocket"/> instance
        /// used to trigger the InvalidUri <see cref="Socket{T}"/>.
        /// </summary>
        protected ISocket InvalidUriSocket
        {
            get { return m_invalidUriSocket ?? (m_invalidUriSocket = GetSocketByName("InvalidUri")); }
        }
        
        /// <summary>
        /// Gets the <see cref="Uri"/> representing the source/location of the web
        /// page to display.
        /// </summary>
        [Browsable(false)]
        public Uri Source
        {
            get { return m_source; }
            private set
            {
                // SourceChanged is raised only on an actual change, so showing the same address
                // twice does not notify listeners again.
                if (m_source != value)
                {
                    m_source = value;
                    OnSourceChanged();
                }
            }
        }

        /// <summary>
        /// <para>
        /// Validates the value of <paramref name="data"/> into a <see cref="Uri"/>
        /// and displays its content to the user.
        /// </para>
        /// </summary>
        /// <param name="data">
        /// <para type="description">The value representing a URI.</para>
        /// </param>
        /// <remarks>
        /// <para>If the URI is found to be invalid, the <see cref="InvalidUriSocket"/>
        /// is triggered.</para>
        /// </remarks>
        /// <exception cref="OperationCanceledException">                
        ///     The operation was cancelled.
        /// </exception>
        /// <exception cref="Exception">
        /// <para>
        ///     Causes <see cref="Error" /> to be raised where an exception is thrown
        ///     when executing the contained <paramref name="data" />. This could be any
        ///     exception from a System exception, such as a
        ///     <see cref="FormatException" />, to a specific .NET exception which
        ///     extends <see cref="Exception" />.
        /// </para>
        /// <para>
        /// <see cref="Exception"/> will propagate throughout the transform and 
        /// could cause the transform to shutdown and fall into a bad state. 
        /// It is strongly advised that <see cref="Error"/> is used to handle 
        /// normal fault recovery.
        /// </para>
        /// </exception>
        protected virtual void Show(String data)
        {
            // A null input is ignored entirely, without triggering InvalidUri.
            if (data == null)
            {
                return;
            }
            
            Uri viewUri = GetUri(data);

            // Only absolute http and https addresses are shown; relative strings fail to parse and
            // other schemes such as file are sent to InvalidUri with the original string.
            if (viewUri == null || !IsHttpScheme(viewUri))
            {
                TriggerSocket(InvalidUriSocket, data);
                return;
            }

            // Source is updated before the viewer exists so a viewer that is already open, or
            // about to open, reads the new address.
            Source = viewUri;

            IWebPageViewerManager viewerManager = GetViewerManager();

            if (viewerManager == null)
            {
                // Without a viewer this feature disables itself before raising the error, so later
                // inputs do not repeat the failure.
                SetEnabled(false, true);
                Throw(TextResources.ErrMsg_NoViewerWindow, true);
                return;
            }

            // An open viewer is not shown again; it is expected to follow the new Source through
            // SourceChanged.
            if (!viewerManager.IsOpen)
            {
                viewerManager.Show(this);
            }
        }

        /// <summary>
        /// Gets a <see cref="Uri"/> instance represented by the <see cref="string"/>
        /// instance contained within <paramref name="uriString"/>.
        /// </summary>
        /// <param name="uriString">
        /// A <see cref="string"/> instance that represents a URI.
        /// </param>
        /// <returns>
        /// A new <see cref="Uri"/> instance if parsing was successful; otherwise
        /// null.
        /// </returns>
        private Uri GetUri(String uriString)
        {
            try
            {
                return new Uri(uriString);
            }
            catch (UriFormatException) { }
            return null;
        }

        /// <summary>
        /// Gets the <see cref="IWebPageViewerManager"/> instance, creating it and
        /// registering events if it does not exist yet.
        /// </summary>
        /// <returns>
        /// The <see cref="IWebPageViewerManager"/> instance.
        /// </returns>
        private IWebPageViewerManager GetViewerManager()
        {
            // Check whether or not a viewer has not been created
            if (m_manager == null)
            {
                // Double-checked creation under the lock ensures only one manager is made and its
                // handler is registered only once; m_manager is volatile so the first unlocked
                // check sees a completed assignment.
                lock (SyncLock)
                {
                    // Check again to prevent race condition
                    if (m_manager == null)
                    {
                        m_manager = CreateViewerManager();

                        // Register events
                        if (m_manager != null)
                        {
                            m_manager.IsOpenChanged += Viewer_IsOpenChanged;
                        }
                    }
                }
            }
            return m_manager;
        }

        /// <summary>
        /// Creates a new viewer manager instance.
        /// </summary>
        /// <returns>A new <see cref="IWebPageViewerManager"/> instance.</returns>
        protected virtual IWebPageViewerManager CreateViewerManager()
        {
            return new WebPageViewerManager();
        }

        /// <summary>
        /// Updates the <see cref="WindowBase.Busy"/> property when the value of 
        /// <see cref="IWindowManager.IsOpen"/> is changed.
        /// </summary>
        /// <param name="sender">
        /// An <see cref="Object"/> containing information about the event sender.
        /// </param>
        /// <param name="e">
        /// An <see cref="EventArgs"/> instance containing information about the
        /// event.
        /// </param>
        private void Viewer_IsOpenChanged(Object sender, EventArgs e)
        {
            // Busy mirrors whether the viewer window is open.
            Busy = m_manager.IsOpen;
        }

        /// <summary>
        /// Determines whether <paramref name="uri"/> has HTTP or HTTPS scheme.
        /// </summary>
        /// <param name="uri">
        /// The <see cref="Uri"/> instance to validate.
        /// </param>
        /// <returns>
        /// True if <paramref name="uri"/> has an HTTP or HTTPS scheme; otherwise
        /// False.
        /// </returns>
        private Boolean IsHttpScheme(Uri uri)
        {
            return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
        }

        /// <summary>
        /// Closes the viewer window if there is one.
        /// </summary>
        protected override void Close()
        {
            // The field is copied once so the null check and the call use the same instance.
            IWebPageViewerManager manager = m_manager;
            // Need not lock or block
            if (manager != null)
            {
                manager.Close();
            }
        }
        
        /// <summary>
        /// Triggers <see cref="SourceChanged"/>.
        /// </summary>
        protected virtual void OnSourceChanged()
        {
            EventHandler handler = SourceChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
