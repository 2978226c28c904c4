using DALLETRA.Common.Attributes;
using DALLETRA.MathExpressions;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using System;

namespace DALLETRA.TransformFramework.Features.Routing
{
	/// <summary>
	/// Routes a signal to one of multiple output signals as specified
	/// externally by the <c>Router&lt;Flag&gt;</c> protocol.
	/// </summary>
	[Feature(UserFacing = true, TemplateNameKey = "Template_ManualDataRouter", DescriptionKey = "Description_ManualDataRouter", ResourceType = typeof(TextResources))]
	[FeatureConnectorDescription("Channel", typeof(TextResources), "FCD_ManualDataRouter_Channel")]
	[Serializable]
	public class ManualDataRouter<T> : DataRouter<T>
	{
		#region AddDefaultPlugs()

		/// <summary>
		/// Adds the default plugs for this component.
		/// </summary>
		protected override void AddDefaultPlugs()
		{
			// The base plugs are registered before "Channel" is added.
			base.AddDefaultPlugs();
			AddPlug<int>("Channel", SetChannel);
		}

		#endregion

		#region SetChannel()

		/// <summary>
		/// Sets the current output index.
		/// </summary>
		/// <param name="channel">The new output index to output signals on.</param>
		protected virtual void SetChannel(int channel)
		{
			// The true argument is passed through to the base unchanged.
			SetCurrentOutputIndex(channel, true);
		}

		#endregion

		#region Signal()

		/// <summary>
		/// Implementors should place the logic to route a signal to a given output here.
		/// </summary>
		/// <param name="data">The data to route to an output.</param>
		/// <remarks>
		/// Style notes for developers:
		/// Implementing methods should use TriggerSocket(GetSocketName(CurrentOutputIndex), data)
		/// for signalling outputs, as the base class manages
		/// what the current output is.
		/// </remarks>
		protected override void Signal(T data)
		{
			// The output is chosen at the time of each signal from the current index, so a channel
			// change affects only later data.
			string socketName = GetSocketName(OutputPrefix, CurrentOutputIndex);
			TriggerSocket(socketName, data);
		}

		#endregion

		#region ManualDataRouter() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		public ManualDataRouter() { }

		#endregion

		#region ManualDataRouter() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		/// <param name="name">Optional; the name of the feature.</param>
		/// <exception cref="DALLETRA.TransformFramework.Server.Validators.NonEmptyStringException">name is not <c>null</c> and is an empty string or only contains whitespace.</exception>
		public ManualDataRouter(string name) : base(name) { }

		#endregion
	}
}
