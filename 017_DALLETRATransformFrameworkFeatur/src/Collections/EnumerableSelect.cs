/*
 * Maps every item of an incoming sequence through the configured function and sends the results,
 * in input order, to the Out socket. The socket is registered in AddDefaultSockets and resolved by
 * name on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DALLETRA.Common.Attributes;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Features.Collections;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Collections
{
	[Serializable]
	[Feature(ResourceType = typeof(Resources.TextResources),
		UserFacing = true,
		TemplateNameKey = "Template_EnumerableSelect",
		DescriptionKey = "Description_EnumerableSelect")]
	[FeatureConnectorDescription("Out", typeof(Resources.TextResources), "FCD_EnumerableSelect_Out")]
	public class EnumerableSelect<TIn, TOut> : EnumerableFunctionFeatureGroupBase<TIn, TOut>
	{
		[NonSerialized]
		private ISocket m_outSocket;

		public EnumerableSelect()
		{
		}

		public EnumerableSelect(string name)
			: base(name)
		{
		}

		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			this.AddSocket<IEnumerable<TOut>>("Out");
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

		protected override void PerformEnumerableOperation(IEnumerable<TIn> list)
		{
			// ToArray runs the function once per item right now, so Out receives finished results
			// rather than a lazy query that would call the function again on each enumeration;
			// three items give three calls and an array of length 3, and an empty input gives an
			// empty array.
			IEnumerable<TOut> output = list.Select(i => this.InvokeFunction(i)).ToArray().AsEnumerable();
			this.TriggerSocket<IEnumerable<TOut>>(this.OutSocket, output);
		}
	}
}
