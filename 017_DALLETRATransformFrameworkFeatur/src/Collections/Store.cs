using System;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Collections
{
	/// <summary>
	/// Base for features that keep received instances in an underlying structure: "Add" stores an
	/// instance, "Remove" takes the next one out and "Peek" outputs it without taking it out.
	/// Instances leave through "Out"; "Pending" fires when an empty store receives an instance and
	/// "Empty" when the store has nothing left to give.
	/// </summary>
	/// <typeparam name="T">The type of the stored instances.</typeparam>
	[Serializable]
	[FeatureCategory(typeof(TextResources), Constants.Category_Collections)]
	[GenericParameter("T", typeof(TextResources), "GPD_Store_T")]
	[FeatureConnectorDescription("Add", typeof(TextResources), "FCD_Store_Add")]
	[FeatureConnectorDescription("Remove", typeof(TextResources), "FCD_Store_Remove")]
	[FeatureConnectorDescription("Peek", typeof(TextResources), "FCD_Store_Peek")]
	[FeatureConnectorDescription("Out", typeof(TextResources), "FCD_Store_Out")]
	[FeatureConnectorDescription("Empty", typeof(TextResources), "FCD_Store_Empty")]
	[FeatureConnectorDescription("Pending", typeof(TextResources), "FCD_Store_Pending")]
	public abstract class Store<T> : AbortableConnectorHost
	{
		[NonSerialized] private ISocket m_outSocket; // cached copy of output socket reference
		[NonSerialized] private ISocket m_emptySocket; // cached copy of output socket reference
		[NonSerialized] private ISocket m_pendingSocket; // cached copy of output socket reference

		protected Store() { }
		protected Store(string name) : base(name) { }

		/// <summary>
		/// The user name of the "Add" plug, such as "Enqueue" or "Push".
		/// </summary>
		protected abstract string AddPlugDefaultUserName { get; }

		/// <summary>
		/// The user name of the "Remove" plug, such as "Dequeue" or "Pop".
		/// </summary>
		protected abstract string RemovePlugDefaultUserName { get; }

		protected abstract T PeekAtStore(out bool empty);
		protected abstract void AddToStore(T data);
		protected abstract T RemoveFromStore(out bool wasEmpty, out bool isEmpty);
		protected abstract bool IsEmpty { get; }

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			AddPlug<T>("Add", AddPlugDefaultUserName, Add);
			AddPlug("Remove", RemovePlugDefaultUserName, Remove);
			AddPlug("Peek", Peek);
		}

		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			AddSocket<T>("Out");
			AddSocket("Empty");
			AddSocket("Pending");
		}

		protected ISocket OutSocket
		{
			get { return m_outSocket ?? (m_outSocket = GetSocketByName("Out")); }
		}

		protected ISocket EmptySocket
		{
			get { return m_emptySocket ?? (m_emptySocket = GetSocketByName("Empty")); }
		}

		protected ISocket PendingSocket
		{
			get { return m_pendingSocket ?? (m_pendingSocket = GetSocketByName("Pending")); }
		}

		/// <summary>
		/// Stores the instance; "Pending" fires only when the store was empty before, so a run of
		/// adds announces itself once.
		/// </summary>
		protected virtual void Add(T data)
		{
			bool wasEmpty = IsEmpty;
			AddToStore(data);
			if (wasEmpty && !IsEmpty)
				TriggerSocket(PendingSocket);
		}

		/// <summary>
		/// Outputs the next instance and takes it out; "Empty" fires when the store was empty or
		/// this removal emptied it.
		/// </summary>
		protected virtual void Remove()
		{
			bool wasEmpty;
			bool isEmpty;
			T data = RemoveFromStore(out wasEmpty, out isEmpty);

			if (!wasEmpty)
				TriggerSocket(OutSocket, data);
			if (isEmpty)
				TriggerSocket(EmptySocket);
		}

		/// <summary>
		/// Outputs the next instance without taking it out, or fires "Empty" if there is none.
		/// </summary>
		protected virtual void Peek()
		{
			bool empty;
			T data = PeekAtStore(out empty);

			if (empty)
				TriggerSocket(EmptySocket);
			else
				TriggerSocket(OutSocket, data);
		}
	}
}
