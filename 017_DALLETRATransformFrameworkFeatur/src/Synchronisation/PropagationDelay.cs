/*
 * Passes a signal through with a delay: a signal on In runs the base class's InvokeDelay, then
 * fires Out. The Out socket is resolved by name on first use and cached in a field that is not
 * serialized.
 */
using System;

using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Units;

namespace DALLETRA.TransformFramework.Features.Synchronisation
{
	[Serializable]
	[Feature(ResourceType = typeof(Resources.TextResources),
		UserFacing = true,
		TemplateNameKey = "Template_PropagationDelay",
		DescriptionKey = "Description_PropagationDelay",
		TagKeys = new string[] { "Tags_Wait", "Tags_Block", "Tags_Pause" })]
	[FeatureConnectorDescription("In", typeof(Resources.TextResources), "FCD_PropagationDelay_In")]
	[FeatureConnectorDescription("Out", typeof(Resources.TextResources), "FCD_PropagationDelay_Out")]
	public class PropagationDelay : PropagationDelayBase
	{
		[NonSerialized]
		private ISocket m_outSocket;

		public PropagationDelay()
		{
		}

		public PropagationDelay(string name)
			: base(name)
		{
		}

		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			this.AddSocket("Out");
		}

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			// In is a signal-only plug that carries no data, wired to the In method.
			this.AddPlug("In", new GenericEventHandler(this.In));
		}

		protected ISocket OutSocket
		{
			get
			{
				if (m_outSocket == null)
				{
					m_outSocket = this.GetSocketByName("Out");
				}

				return m_outSocket;
			}
		}

		protected virtual void In()
		{
			// Out fires only after InvokeDelay returns, on the same call.
			this.InvokeDelay();
			this.TriggerSocket(this.OutSocket);
		}
	}
}
