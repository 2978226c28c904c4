/*
 * Parses an HTML string arriving on the HTML plug with HtmlAgilityPack and emits the parsed
 * document's root node on the RootNode socket.
 */
using System;
using HtmlAgilityPack;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Events;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.WebApis
{
	[Serializable]
	[Feature(ResourceType = typeof (TextResources), UserFacing = true, TemplateNameKey = Constants.Template_RootNodeAcquirer, DescriptionKey = Constants.Description_RootNodeAcquirer)]
	[FeatureConnectorDescription("HTML", typeof(TextResources), Constants.FCD_RootNodeAcquirer_HTML)]
	[FeatureConnectorDescription("RootNode", typeof(TextResources), Constants.FCD_RootNodeAcquirer_RootNode)]
	[FeatureCategory(typeof (TextResources), Constants.Category_WebApis)]
	public class RootNodeAcquirer : ConnectorHost
	{
		public RootNodeAcquirer() { }
		public RootNodeAcquirer(string name) : base(name) { }

		/// <summary>
		/// Cached on first use by RootNodeSocket; because it is NonSerialized, it is looked up
		/// again after loading.
		/// </summary>
		[NonSerialized] private ISocket m_rootNodeSocket;

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			AddPlug<string>(Constants.PlugName_HTML, OutputRootNode);
		}
		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			AddSocket<HtmlNode>(Constants.SocketName_RootNode);
		}

		protected ISocket RootNodeSocket
		{
			get
			{
				if (m_rootNodeSocket == null)
					m_rootNodeSocket = GetSocketByName(Constants.SocketName_RootNode);
				return m_rootNodeSocket;
			}
		}

		protected virtual void OutputRootNode(string html)
		{
			// A null string is ignored and nothing is emitted. Any other string, malformed markup
			// included, is loaded into a new HtmlDocument and its DocumentNode is sent, so
			// receivers get a fresh tree on each call.
			if (html != null)
			{
				var doc = new HtmlDocument();
				doc.LoadHtml(html);
				TriggerSocket(RootNodeSocket, doc.DocumentNode);
			}
		}
	}
}
