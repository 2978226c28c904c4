using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features
{
	/// <summary>
	/// Provides the entry and exit point connectors of a parent feature group.
	/// </summary>
	[FeatureConnectorDescription("Out", typeof(TextResources), "FCD_ConnectorAdapter_Out")]
	[FeatureConnectorDescription("In", typeof(TextResources), "FCD_ConnectorAdapter_In")]
	[Serializable]
	internal class ConnectorAdapter : ConnectorHost
	{
		/// <summary>
		/// These references mirror the connectors added to the host so the setters can remove the
		/// previous one when replaced.
		/// </summary>
		private ISocket m_entryPoint;
		private IPlug m_exitPoint;

		/// <summary>
		/// Creates a new instance of the <see cref="ConnectorAdapter"/> class using the specified
		/// parent.
		/// </summary>
		/// <param name="parent">The parent of this instance.</param>
		public ConnectorAdapter(IFeatureGroup parent) : base("ConnectorAdapter")
		{
			// Parent must be set before subscribing, because SubscribeToParent reads it and would
			// fail on null.
			Parent = parent;
			SubscribeToParent();
		}

		/// <summary>
		/// Defines the action to perform when this instance is de-serialized.
		/// </summary>
		protected override void OnInstanceDeserialization(StreamingContext context)
		{
			base.OnInstanceDeserialization(context);
			// Event subscriptions are rebuilt after deserialization, so the adapter keeps
			// following its parent after a reload.
			SubscribeToParent();
		}

		/// <summary>
		/// Subscribe to desired parent events.
		/// </summary>
		private void SubscribeToParent()
		{
			IFeatureGroup feature = Parent;

			// These subscriptions drive the overridden handlers, such as NameChanged, which keeps
			// the adapter name in step with the parent.
			feature.Subscribe(FeatureEvent.NameChanged, this);
			feature.Subscribe(FeatureEvent.ParentChanged, this);
			feature.Subscribe(FeatureEvent.ParentChanging, this);
		}

		/// <summary>
		/// NameChanged event implementation - when the name of the parent feature changes so sets
		/// the name of the ConnectorHost.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">The contents of the event.</param>
		protected override void NameChanged(IFeature sender, ValueChangedEventArgs<string> e)
		{
			base.NameChanged(sender, e);
			// The adapter always takes the parent's new name, so its own name never diverges from
			// the group's.
			Name = e.NewValue;
		}

		/// <summary>
		/// Gets/sets the <see cref="ISocket"/> which functions as the EntryPoint for this
		/// instance.
		/// </summary>
		public ISocket EntryPoint
		{
			get { return m_entryPoint; }
			
			set
			{
				// Assigning the same socket again is a no-op; this avoids removing and re-adding
				// it, which could drop its connections.
				if (m_entryPoint != value)
				{
					// The old entry point is removed before the reference is replaced; when none
					// has been set, null is passed to Remove.
					Remove(m_entryPoint);	// remove existing EntryPoint if there is one

					m_entryPoint = value;	// maintain a reference to new EntryPoint

					if (value != null)		// add it to this instance if it isn't null - null = removed
					{
						AddSocket(value);
					}
				}
			}
		}

		/// <summary>
		/// Gets/sets the <see cref="IPlug"/> which functions as the ExitPoint for this
		/// instance.
		/// </summary>
		public IPlug ExitPoint
		{
			get { return m_exitPoint; }
			
			set
			{
				// Same replace rules as EntryPoint: an unchanged value does nothing, and null only
				// removes the current exit point.
				if (m_exitPoint != value)
				{
					Remove(m_exitPoint);	// remove existing ExitPoint if there is one

					m_exitPoint = value;	// maintain a reference to new ExitPoint

					if (value != null)		// add it to this instance if it isn't null - null = removed
					{
						AddPlug(value);
					}
				}
			}
		}

		/// <summary>
		/// Trigger the <see cref="EntryPoint"/> with an empty message.
		/// </summary>
		public void TriggerEntryPoint()
		{
			// If no entry point has been set, null is passed on to TriggerSocket.
			base.TriggerSocket(EntryPoint);
		}

		/// <summary>
		/// Trigger the <see cref="EntryPoint"/> with the specified value.
		/// </summary>
		/// <typeparam name="T">The type of value to trigger the socket with.</typeparam>
		/// <param name="data">The value to trigger the socket with.</param>
		public void TriggerEntryPoint<T>(T data)
		{
			base.TriggerSocket(EntryPoint, data);
		}

		/// <summary>
		/// Adapter-specific GetHierarchicalName override - to exclude the name of this instance.
		/// </summary>
		/// <param name="root">The root of this instance.</param>
		/// <returns>An <see cref="IHierarchicalName"/> of this instance.</returns>
		public override IHierarchicalName GetHierarchicalName(object root)
		{
			// The adapter shares its parent's name, so the last element is dropped to avoid
			// repeating it. Example: [Group, Group] becomes [Group].
			IHierarchicalName hierarchicalName = base.GetHierarchicalName(root);
			string[] names = hierarchicalName.ToArray();

			// If it has no names then don't return one (empty hierarchical name)
			if (names.Length == 0)
			{
				return hierarchicalName;
			}

			// Take keeps all names but the last; a single-element name becomes an empty
			// hierarchical name.
			return new HierarchicalName(names.Take(names.Length - 1).ToArray(), ElementOrder.FirstToLast);
		}

		#region IPlug operations

		/// <summary>
		/// Adds a new logic plug to this feature.
		/// </summary>
		/// <param name="plug">A new instance of a <see cref="IPlug"/>.</param>
		/// <returns>TRUE if the <paramref name="plug"/> was added; otherwise FALSE.</returns>
		public bool Add(IPlug plug)
		{
			return AddPlug(plug);
		}

		/// <summary>
		/// Removes the specified logic plug from this feature.
		/// </summary>
		/// <param name="plug">The <see cref="IPlug"/> to remove.</param>
		/// <returns>TRUE if the <paramref name="plug"/> was removed; otherwise FALSE.</returns>
		public bool Remove(IPlug plug)
		{
			return base.Remove(plug);
		}
		#endregion

		#region ISocket operations

		/// <summary>
		/// Adds a new <see cref="ISocket"/>.
		/// </summary>
		/// <param name="socket">A new instance of a <see cref="ISocket"/>.</param>
		public void Add(ISocket socket)
		{
			AddSocket(socket);
		}

		/// <summary>
		/// Removes the specified socket from this feature.
		/// </summary>
		/// <param name="socket">The <see cref="ISocket"/> to remove.</param>
		/// <returns>TRUE if the <paramref name="socket"/> was removed; otherwise FALSE.</returns>
		public bool Remove(ISocket socket)
		{
			return base.Remove(socket);
		}

		/// <summary>
		/// Triggers the specified <see cref="ISocket"/> to propagate a signal of an empty
		/// <see cref="IPlugConnection"/> to potentially 1 or more connected <see cref="IPlug"/>s. If the
		/// <see cref="ISocket"/> is not contained in this instance an exception is thrown.
		/// </summary>
		/// <param name="socket">The <see cref="ISocket"/> to be triggered.</param>
		/// <remarks>Using this method with a <see cref="ISocket"/> that is not contained in this
		/// instance will throw an exception.</remarks>
		public void Trigger(ISocket socket)
		{
			base.TriggerSocket(socket);
		}

		/// <summary>
		/// Triggers the specified <see cref="ISocket"/> to propagate a signal of a populated
		/// <see cref="IPlugConnection"/> {of the specified type} to potentially 1 or more
		/// connected <see cref="IPlug"/>s. If the <see cref="ISocket"/> is not contained in
		/// this instance or the type of the <see cref="IPlugConnection"/> (e.g. IPlugConnection{string}) and
		/// type of the enumeration (e.g. int) do not match, an exception is thrown.
		/// </summary>
		/// <param name="socket">A <see cref="ISocket"/> defined for this instance.</param>
		/// <param name="data">A value of data to pass through to connected <see cref="IPlug"/>s.</param>
		/// <exception cref="InvalidCastException">Thrown if the <paramref name="data"/> type is not
		/// congruent with the expected type.</exception>
		/// <remarks>Using this method with a <see cref="ISocket"/> that is not contained in this
		/// instance will throw an exception.</remarks>
		public void Trigger<T>(ISocket socket, T data)
		{
			base.TriggerSocket(socket, data);
		}
		#endregion

		#region Add Candidate Name

		/// <summary>
		/// Verifies whether or not a specified candidate name is acceptable for a user defined
		/// name of an <see cref="ISocket"/> or <see cref="IPlug"/> (for IO in this instance).
		/// </summary>
		/// <param name="name">The candidate name.</param>
		/// <returns>TRUE if the name is acceptable, otherwise FALSE.</returns>
		/// <remarks>This method should be called to test candidate names before attempting to set
		/// names on IO <see cref="IConnector"/>s for this instance.</remarks>
		public bool CandidateConnectorUserNameIsOk(string name)
		{
			// Only uniqueness among connector user names is checked here; no other naming rule is
			// applied.
			return !ConnectorUserNameExists(name);
		}
		#endregion
	}
}
