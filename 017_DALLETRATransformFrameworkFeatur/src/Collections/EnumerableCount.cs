/*
 * Counts the elements of a non-generic sequence received at the "In" plug and sends the total as
 * an int out of the "Count" socket. The plug and socket are registered by the AddDefault
 * overrides. The socket is looked up by name on first use and cached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using DALLETRA.Events;
using DALLETRA.Extensions;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Resources;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Collections
{
	/// <summary>
	/// 
	/// Expose the Enumerable.Count operator in a feature, which can be used inside an Experiment
	/// to compute the total number of elements in an enumerable input collection...	
	/// 
	/// </summary>
	[FeatureAttribute(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_EnumerableCount", DescriptionKey="Description_EnumerableCount")]
	[FeatureCategory(typeof(TextResources), "Category_Collections")]
	[FeatureConnectorDescription("In", typeof(TextResources), "FCD_EnumerableCount_In")]
	[FeatureConnectorDescription("Count", typeof(TextResources), "FCD_EnumerableCount_Count")]
	[Serializable]
	public class EnumerableCount : ConnectorHost
	{
		/// <summary>
		/// Cached "Count" socket. It is NonSerialized, so a deserialized instance starts with null
		/// here and CountSocket looks the socket up by name again.
		/// </summary>
		[NonSerialized]
		private ISocket m_countSocket;

		public EnumerableCount()
		{
		}

		public EnumerableCount(string name)
			:
			base(name)
		{
		}

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			this.AddPlug<IEnumerable>("In", Set);
		}

		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			this.AddSocket<int>("Count");
		}

		protected ISocket CountSocket
		{
			get { return m_countSocket ?? (m_countSocket = GetSocketByName("Count")); }
		}

		protected virtual void Set(IEnumerable list)
		{
			// A null sequence is reported through Throw with the null-sequence message before any
			// counting is attempted.
			if (list == null)
			{
				Throw(TextResources.ErrMsg_NullEnumerableSequence, true);
			}

			// Every element is counted, including nulls, so a three-item list holding one null
			// still sends 3.
			int count = EnumerableExtensions.Count(list);
			TriggerSocket<int>(CountSocket, count);
		}
	}
}
