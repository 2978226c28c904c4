/*
 * Supplies the "last element" function to the shared first-or-last base class, which applies it to
 * the incoming sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DALLETRA.Common.Attributes;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Features.Collections;

namespace DALLETRA.TransformFramework.Features.Collections
{
	[Serializable]
	[Feature(ResourceType = typeof(Resources.TextResources),
		UserFacing = true,
		TemplateNameKey = "Template_LastOf",
		DescriptionKey = "Description_LastOf")]
	[FeatureConnectorDescription("Out", typeof(Resources.TextResources), "FCD_LastOf_Out")]
	[FeatureConnectorDescription("In", typeof(Resources.TextResources), "FCD_LastOf_In")]
	public class LastOf<T> : FirstOrLastOf<T>
	{
		public LastOf()
		{
		}

		public LastOf(string name)
			: base(name)
		{
		}

		protected override Func<IEnumerable<T>, T> GetFunction()
		{
			// Enumerable.Last throws InvalidOperationException when the sequence is empty.
			return (i => i.Last());
		}
	}
}
