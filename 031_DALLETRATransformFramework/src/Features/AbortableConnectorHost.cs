/*
 * Adds an abort flag to a connector host: after Abort, operational requests are refused and socket
 * triggers are dropped until Reset clears the flag.
 */
using System;
using System.Collections.Generic;
using DALLETRA.Events;
using System.ComponentModel;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features
{
	[Serializable]
	public abstract class AbortableConnectorHost : ConnectorHost, IAbortable
	{
		/// <summary>
		/// Not serialized, so a deserialized host starts out not aborted.
		/// </summary>
		[NonSerialized]
		bool m_aborted = false;

		protected AbortableConnectorHost()
			: base()
		{
		}

		protected AbortableConnectorHost(string name)
			: base(name)
		{
		}

		protected override void AddDeterminants(IList<IDeterminant> determinants)
		{
			base.AddDeterminants(determinants);
			// Adds a determinant tied to this host's abort state to the ones the base class adds.
			determinants.Add(new AbortableNotAbortedDeterminant(this));
		}

		protected override bool CanServiceOperationalRequests
		{
			get { return base.CanServiceOperationalRequests && !this.Aborted; }
		}
		#region IAbortable Members

		[Browsable(false)]
		[StateSignature(false)]
		public bool Aborted
		{
			get { return m_aborted; }
			private set { m_aborted = value; }
		}

		public virtual void Abort()
		{
			this.Aborted = true;
		}

		public virtual void Reset()
		{
			this.Aborted = false;
		}

		#endregion

		protected override void TriggerSocket(ISocket socket)
		{
			// While aborted, the trigger is dropped here rather than held until Reset.
			if (!Aborted)
				base.TriggerSocket(socket);
		}

		protected override void TriggerSocket<T>(ISocket socket, T data)
		{
			if (!Aborted)
				base.TriggerSocket<T>(socket, data);
		}
	}
}
