using System;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;

namespace DALLETRA.TransformFramework.Features
{
	/// <summary>
	/// Base for features that show a window to the user; the "Close" plug closes it. Derived
	/// features set Busy while their window is open.
	/// </summary>
	[Serializable]
	[FeatureConnectorDescription("Close", typeof(TextResources), "FCD_WindowBase_Close")]
	public abstract class WindowBase : AbortableConnectorHost
	{
		protected WindowBase() { }
		protected WindowBase(string name) : base(name) { }

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			AddPlug("Close", Close);
		}

		/// <summary>
		/// Closes the window if one is open.
		/// </summary>
		protected virtual void Close()
		{
		}
	}
}
