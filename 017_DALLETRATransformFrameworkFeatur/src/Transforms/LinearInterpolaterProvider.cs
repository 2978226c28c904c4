/*
 * Resource provider that supplies linear interpolaters, with display name and description taken
 * from text resources.
 */
using System;
using System.ComponentModel;

using DALLETRA.ResourceProvision;

namespace DALLETRA.TransformFramework.Features.Transforms
{
	[Serializable]
	public class LinearInterpolaterProvider : IResourceProvider<IInterpolater>
	{
		public LinearInterpolaterProvider()
		{
		}

		public ResourceProviderResult<IInterpolater> GetResource()
		{
			// Each call creates a new interpolater, so callers never share an instance.
			var resource = new LinearInterpolater();
			return new ResourceProviderResult<IInterpolater>(resource);
		}

		[Browsable(false)]
		public string Name
		{
			get { return Resources.TextResources.RPName_LinearInterpolaterProvider; }
		}

		[Browsable(false)]
		public string Description
		{
			get { return Resources.TextResources.RPDescription_LinearInterpolaterProvider; }
		}

		#region ICloneable Members

		public object Clone()
		{
			// The provider holds no state, so a clone is simply a new instance.
			return new LinearInterpolaterProvider();
		}

		#endregion
	}
}
