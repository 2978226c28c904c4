/*
 * Emits one value that a subclass's Invoke picks from an incoming sequence, or sends a data-less
 * Empty signal when there is none. Set receives the sequence from the In plug and rejects null. It
 * then calls Invoke through one of two helpers, chosen by whether T is nullable. Success sends the
 * value on Out, and failure signals Empty.
 */
using System.Collections.Generic;
using System.Linq;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Events;
using System;
using DALLETRA.Extensions;
using DALLETRA.TypeBrowser;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Collections
{
	[Serializable]
	[FeatureConnectorDescription("Empty", typeof(TextResources), Constants.FCD_EnumerableMinMaxBase_Empty)]
	[FeatureCategory(typeof(TextResources), Constants.Category_Collections)]
	[GenericParameter("T", typeof(TextResources), Constants.GPD_EnumerableMinMaxBase_T)]
	[FeatureConnectorDescription("In", typeof(TextResources), Constants.FCD_EnumerableMinMaxBase_In)]
	[FeatureConnectorDescription("Out", typeof(TextResources), Constants.FCD_EnumerableMinMaxBase_Out)]
	public abstract class EnumerableMinMaxBase<T> : ConnectorHost
		where T : IComparable<T>
	{
		/// <summary>
		/// Computed once per closed generic type, since whether T is nullable never changes.
		/// </summary>
		private static readonly bool s_isNullable = typeof(T).IsNullable();

		protected EnumerableMinMaxBase() { }
		protected EnumerableMinMaxBase(string name) : base(name) { }

		[NonSerialized] private ISocket m_outSocket; // cached copy of output socket reference to optimize run-time performance
		[NonSerialized] private ISocket m_emptySocket; // cached copy of output socket reference to optimize run-time performance

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			AddPlug<IEnumerable<T>>(Constants.PlugName_In, Set);
		}
		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			AddSocket<T>(Constants.SocketName_Out);
			AddSocket(Constants.SocketName_Empty);
		}

		protected ISocket OutSocket
		{
			get
			{
				return m_outSocket ?? (m_outSocket = GetSocketByName(Constants.SocketName_Out));
			}
		}
		protected ISocket EmptySocket
		{
			get
			{
				return m_emptySocket ?? (m_emptySocket = GetSocketByName(Constants.SocketName_Empty));
			}
		}

		protected virtual void Set(IEnumerable<T> list)
		{
			if (list == null)
				Throw(TextResources.ErrMsg_NullEnumerableSequence, true);

			T min;
			bool success = s_isNullable ? InvokeAsNullable(list, out min) : InvokeAsNonNullable(list, out min);

			if (success)
				TriggerSocket(OutSocket, min);
			else
				TriggerSocket(EmptySocket);
		}

		private bool InvokeAsNullable(IEnumerable<T> list, out T value)
		{
			value = Invoke(list);
			// A null result counts as empty only when the sequence has no elements, so a sequence
			// holding only nulls still succeeds and sends null on Out; Any enumerates the sequence
			// a second time.
			return value != null || list.Any();
		}

		private bool InvokeAsNonNullable(IEnumerable<T> list, out T value)
		{
			// An InvalidOperationException from Invoke is taken as the empty case: for int,
			// {3,1,2} sends Invoke's result on Out, while {} throws and triggers Empty instead.
			try
			{
				value = Invoke(list);
				return true;
			}
			catch (InvalidOperationException)
			{
				value = default(T);
				return false;
			}
		}

		protected abstract T Invoke(IEnumerable<T> list);
	}
}
