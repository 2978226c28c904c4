using System;
using DALLETRA.Common.Attributes;
using DALLETRA.MathExpressions;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.Routing
{
	/// <summary>
	/// Routes a signal to one of multiple output signals as specified
	/// externally by the <c>Router&lt;Flag&gt;</c> protocol.
	/// </summary>
	[Feature(UserFacing = true, TemplateNameKey = "Template_ManualRouter", DescriptionKey = "Description_ManualRouter", ResourceType = typeof(TextResources))]
	[FeatureConnectorDescription("Channel", typeof(TextResources), "FCD_ManualRouter_Channel")]
	[Serializable]
	public class ManualRouter : SignalRouter
	{
		#region AddDefaultPlugs()

		/// <summary>
		/// Adds the default plugs for this component.
		/// </summary>
		protected override void AddDefaultPlugs()
		{
			// The base plugs are added first, and then "Channel" is added next to them.
			base.AddDefaultPlugs();
			this.AddPlug<int>("Channel", SetChannel);
		}

		#endregion

		#region SetChannel()

		/// <summary>
		/// The true argument is passed through to the base unchanged. Its meaning is set by
		/// SetCurrentOutputIndex.
		/// </summary>
		protected virtual void SetChannel(int channel)
		{
			SetCurrentOutputIndex(channel, true);
		}

		#endregion

		#region Signal()

		protected override void Signal()
		{
			// The socket name is rebuilt on every signal, so a channel change applies to the next
			// signal.
			string socketName = GetSocketName(OutputPrefix, CurrentOutputIndex);
			TriggerSocket(socketName);
		}

		#endregion

		#region ManualRouter() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		public ManualRouter() { }

		#endregion

		#region ManualRouter() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		/// <param name="name">Optional; the name of the feature.</param>
		/// <exception cref="DALLETRA.TransformFramework.Server.Validators.NonEmptyStringException">name is not <c>null</c> and is an empty string or only contains whitespace.</exception>
		public ManualRouter(string name) : base(name) { }

		#endregion
	}
}
