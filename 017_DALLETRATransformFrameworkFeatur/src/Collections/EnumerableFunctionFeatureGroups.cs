/*
 * Turns an incoming sequence into a filtered one. The base feature group takes an IEnumerable on
 * its In plug, rejects null, and passes the sequence to an operation its subclass defines.
 * EnumerableWhere keeps the elements for which the group's function returns true and emits them on
 * its Out socket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Events;
using DALLETRA.TypeBrowser;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Collections
{
	/// <summary>
	/// Subclasses implement PerformEnumerableOperation, and TOut is the function's result type,
	/// which EnumerableWhere fixes to bool.
	/// </summary>
	[Serializable]
	[FeatureCategory(typeof(TextResources), Constants.Category_Collections)]
	[FeatureConnectorDescription("In", typeof(TextResources), Constants.FCD_EnumerableFunctionFeatureGroupBase_In)]
	public abstract class EnumerableFunctionFeatureGroupBase<TIn, TOut> : NonConfigurableFunctionFeatureGroup<TIn, TOut>
	{
		protected EnumerableFunctionFeatureGroupBase() { }
		protected EnumerableFunctionFeatureGroupBase(string name) : base(name) { }

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			// Every sequence arriving on In goes through Set, so the null check runs before any
			// subclass sees the data.
			AddPlug<IEnumerable<TIn>>(Constants.PlugName_In, Set);
		}
		protected virtual void Set(IEnumerable<TIn> list)
		{
			if (list == null)
				Throw(TextResources.ErrMsg_NullEnumerableSequence, true);
			PerformEnumerableOperation(list);
		}

		protected abstract void PerformEnumerableOperation(IEnumerable<TIn> list);
	}

	[Serializable]
	[Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = Constants.Template_EnumerableWhere, DescriptionKey = Constants.Description_EnumerableWhere)]
	[FeatureConnectorDescription("Out", typeof(TextResources), Constants.FCD_EnumerableWhere_Out)]
	public class EnumerableWhere<TIn> : EnumerableFunctionFeatureGroupBase<TIn, bool>
	{
		public EnumerableWhere() { }
		public EnumerableWhere(string name) : base(name) { }

		[NonSerialized] private ISocket m_outSocket; // cached copy of output socket reference to optimize run-time performance

		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			AddSocket<IEnumerable<TIn>>(Constants.SocketName_Out);
		}

		/// <summary>
		/// Looked up by name on first use and then cached; the field is NonSerialized, so after
		/// loading it starts null and is looked up again.
		/// </summary>
		protected ISocket OutSocket
		{
			get
			{
				if (m_outSocket == null)
					m_outSocket = GetSocketByName(Constants.SocketName_Out);
				return m_outSocket;
			}
		}

		protected override void PerformEnumerableOperation(IEnumerable<TIn> list)
		{
			// ToArray runs the predicate once per element right now, so receivers get a fixed
			// snapshot; e.g. {1,2,3} with an odd-number function emits {1,3}, and enumerating the
			// result later calls no function.
			IEnumerable<TIn> result = list.Where(i => InvokeFunction(i)).ToArray().AsEnumerable();
			TriggerSocket(OutSocket, result);
		}
	}
}
