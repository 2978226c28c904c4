/*
 * Sorts an incoming sequence with an ordering a subclass supplies, and emits it either as a
 * materialized array or as a still-deferred ordered sequence. Set takes the sequence from the In
 * plug and asks InvokeOperation for an IOrderedEnumerable. DeferExecution then picks the socket.
 * SortAscending can be set as a property or through its own plug, and neither setting field is
 * marked NonSerialized, so both are stored with the feature.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using DALLETRA.Common.Attributes;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Events;
using DALLETRA.TypeBrowser;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Collections
{
	[Serializable]
	[FeatureConnectorDescription("Deferred", typeof(TextResources), Constants.FCD_EnumerableSortOnBase_Deferred)]
	[FeatureConnectorDescription("SortAscending", typeof(TextResources), Constants.FCD_EnumerableSortOnBase_SortAscending)]
	[FeatureConnectorDescription("Out", typeof(TextResources), Constants.FCD_EnumerableSortOnBase_Out)]
	[FeatureCategory(typeof(TextResources), Constants.Category_Collections)]
	public abstract class EnumerableSortOnBase<TEnum, TIn, TOut> : NonConfigurableFunctionFeatureGroup<TIn, TOut>
		where TEnum : IEnumerable<TIn>
	{
		[NonSerialized] private ISocket m_outSocket; // cached copy of output socket reference to optimize run-time performance
		[NonSerialized] private ISocket m_deferredSocket; // cached copy of output socket reference to optimize run-time performance

		protected EnumerableSortOnBase() { }
		protected EnumerableSortOnBase(string name) : base(name) { }

		private bool m_sortAscending = true;
		/// <summary>
		/// No plug writes this flag, so it changes only through the DeferExecution property.
		/// </summary>
		private bool m_deferExecution;

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			AddPlug<TEnum>(Constants.PlugName_In, Set);
			AddPlug<bool>(Constants.PlugName_SortAscending, SetSortAscending);
		}
		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			AddSocket<IEnumerable<TIn>>(Constants.SocketName_Out);
			// The Deferred socket carries IOrderedEnumerable so that receivers can chain further
			// ThenBy keys before anything is evaluated.
			AddSocket<IOrderedEnumerable<TIn>>(Constants.SocketName_Deferred);
		}

		protected ISocket OutSocket
		{
			get
			{
				if (m_outSocket == null)
					m_outSocket = GetSocketByName(Constants.SocketName_Out);
				return m_outSocket;
			}
		}
		protected ISocket DeferredSocket
		{
			get
			{
				if (m_deferredSocket == null)
					m_deferredSocket = GetSocketByName(Constants.SocketName_Deferred);
				return m_deferredSocket;
			}
		}

		protected virtual void Set(TEnum list)
		{
			if (list == null)
				Throw(TextResources.ErrMsg_NullEnumerableSequence, true);
			IOrderedEnumerable<TIn> result = InvokeOperation(list);
			// A null ordering from a subclass is reported here rather than surfacing later when
			// something enumerates it.
			if (result == null)
				throw new InvalidOperationException("The implemented sort operation has returned null.");

			// Deferred output sorts again each time a receiver enumerates it, against the source
			// as it is at that moment; Out instead gets one sorted copy made here.
			if (DeferExecution)
				TriggerSocket(DeferredSocket, result);
			else
				TriggerSocket(OutSocket, result.ToArray().AsEnumerable());
		}

		protected abstract IOrderedEnumerable<TIn> InvokeOperation(TEnum list);

		[LocalizedDescription(typeof (TextResources), Constants.LD_EnumerableSortOnBase_SortAscending)]
		[DefaultValue(true)]
		[LocalizedCategory(typeof(TextResources), "Category_Behaviour")]
		public bool SortAscending
		{
			get { return m_sortAscending; }
			set { m_sortAscending = value; }
		}
		/// <summary>
		/// Only stores the flag, so a sequence already emitted is not sorted again.
		/// </summary>
		protected virtual void SetSortAscending(bool data)
		{
			SortAscending = data;
		}

		[LocalizedCategory(typeof(TextResources), "Category_Behaviour")]
		[DefaultValue(false)]
		[LocalizedDescription(typeof(TextResources), Constants.LD_EnumerableSortOnBase_DeferExecution)]
		public bool DeferExecution
		{
			get { return m_deferExecution; }
			set { m_deferExecution = value; }
		}
	}
}
