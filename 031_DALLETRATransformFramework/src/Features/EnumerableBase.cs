/*
 * Applies a sequence operation to IEnumerable<T> values that arrive on plug "In" and pushes the
 * resulting array out of socket "Out". Subclasses choose between the two Invoke overloads through
 * IsBinaryOperation. A binary subclass also gets an "Other" plug whose value is stored and becomes
 * the first operand the next time "In" fires, so "Other" has to be supplied before "In".
 * BinaryEnumerableBase fixes the flag to true and sends the two-argument call on to InvokeBinary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features
{
	[Serializable]
	[FeatureConnectorDescription("In", typeof(TextResources), "FCD_EnumerableBase_In")]
	[FeatureConnectorDescription("Other", typeof(TextResources), "FCD_EnumerableBase_Other")]
	[FeatureConnectorDescription("Out", typeof(TextResources), "FCD_EnumerableBase_Out")]
	[GenericParameter("T", typeof(TextResources), "GPD_EnumerableBase_T")]
	public abstract class EnumerableBase<T> : ConnectorHost
	{
		[NonSerialized]
		private ISocket m_outSocket;

		/// <summary>
		/// Holds the latest "Other" sequence. It is not serialized, so a deserialized instance has
		/// none until "Other" fires again.
		/// </summary>
		[NonSerialized]
		private IEnumerable<T> m_otherList;

		protected EnumerableBase()
		{}

		protected EnumerableBase(string name)
			: base(name)
		{}

		protected abstract bool IsBinaryOperation { get; }

		protected abstract T[] Invoke(IEnumerable<T> list);

		protected abstract T[] Invoke(IEnumerable<T> first, IEnumerable<T> second);
		
		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();

			// The "Other" plug exists only for binary operations.
			if (IsBinaryOperation)
				AddPlug<IEnumerable<T>>("Other", SetOther);
			
			AddPlug<IEnumerable<T>>("In", Set);
		}

		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();

			AddSocket<IEnumerable<T>>("Out");
		}

		protected ISocket OutSocket
		{
			get
			{
				// The socket is looked up by name once and cached. The field is non-serialized, so
				// a deserialized instance looks it up again.
				if (m_outSocket == null)
					m_outSocket = GetSocketByName("Out");

				return m_outSocket;
			}
		}

		protected virtual void SetOther(IEnumerable<T> list)
		{
			m_otherList = list;
		}

		protected virtual void Set(IEnumerable<T> list)
		{
			if (list == null)
			{
				Throw(TextResources.ErrMsg_NullEnumerableSequence, triggerErrorSocket: true);
			}

			T[] product;

			if (IsBinaryOperation)
			{
				if (m_otherList == null)
				{
					// With no stored "Other" sequence, this is reported as an error through Throw.
					Throw(TextResources.ErrMsg_NullOtherEnumerableSequence, triggerErrorSocket: true);
				}
				// The stored "Other" sequence is always passed first and the incoming "In"
				// sequence second, which matters for order-sensitive operations.
				product = Invoke(m_otherList, list);
			}
			else
			{
				product = Invoke(list);
			}

			// A null product sends nothing out of "Out".
			if (product != null)
			{	
				TriggerSocket(OutSocket, product.AsEnumerable());
			}
		}
	}

	[Serializable]
	public abstract class BinaryEnumerableBase<T> : EnumerableBase<T>
	{
		protected BinaryEnumerableBase() {}

		protected BinaryEnumerableBase(string name)
			: base(name)
		{}

		protected override bool IsBinaryOperation { get { return true; } }

		protected override T[] Invoke(IEnumerable<T> list)
		{
			// This overload is not reached through Set, because IsBinaryOperation is true.
			throw new NotSupportedException();
		}

		/// <summary>
		/// The override is sealed so that subclasses implement InvokeBinary instead.
		/// </summary>
		protected sealed override T[] Invoke(IEnumerable<T> first, IEnumerable<T> second)
		{
			return InvokeBinary(first, second);
		}

		protected abstract T[] InvokeBinary(IEnumerable<T> first, IEnumerable<T> second);
	}
}
