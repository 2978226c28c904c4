using System;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.LogicGates
{
	/// <summary>
	/// Serves as the base class for feature classes that perform logic functions.
	/// </summary>
	[Serializable]
	[FeatureConnectorDescription( "B", typeof(TextResources), "FCD_LogicGate_B" )]
	[FeatureConnectorDescription( "Y", typeof(TextResources), "FCD_LogicGate_Y" )]
	[FeatureCategory( typeof(TextResources), "Category_LogicGates" )]
	[FeatureConnectorDescription( "A", typeof(TextResources), "FCD_LogicGate_A" )]
	public abstract class LogicGate : Transform
	{
		#region Construction

		protected LogicGate()
		{
		}

		protected LogicGate( string name )
			: base( name )
		{
		}

		#endregion

		#region Overrides of LogicGate

		[NonSerialized]
		private ISocket m_ySocket;


		/// <summary>
		/// Gets the Y <see cref="ISocket"/>.
		/// </summary>
		/// <value>The Y <see cref="ISocket"/>.</value>
		protected ISocket YSocket
		{
			get
			{
				if( m_ySocket == null )
				{
					m_ySocket = GetSocketByName( "Y" );
				}
				return m_ySocket;
			}
		}

		/// <summary>
		/// Performs the logic operation defined by any derived feature and outputs the result.
		/// </summary>
		/// <param name="inputA">The first value to operate on.</param>
		/// <param name="inputB">The second value to operate on.</param>
		/// <returns>The result of the operation.</returns>
		protected abstract bool GetOutput( bool inputA, bool inputB );

		#endregion

		#region Overrides of Transform

		protected override void Instantiate()
		{
			base.Instantiate();
			// Reset clears the cached result so the first input after instantiation always
			// produces an output.
			Reset();
		}

		#endregion

		#region Overrides of ConnectorHost

		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			AddSocket<bool>( "Y" );
		}

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			AddPlug<bool>( "A", SetA );
			AddPlug<bool>( "B", SetB );
		}

		#endregion

		protected virtual void SetA( bool data )
		{
			// The decision is taken inside the lock and the socket triggered outside it, so
			// downstream work never holds the lock.
			bool triggerSocket;
			bool newResult;

			lock( SyncLock )
			{
				// The other input keeps its last value, which starts as false.
				m_inputA = data;

				// Update the last result if there was a change
				triggerSocket = UpdateLastResult( out newResult );
			}

			// Trigger the 'Y' socket with the new result iff the cached result changed
			if( triggerSocket )
			{
				TriggerSocket( YSocket, newResult );
			}
		}

		/// <summary>
		/// Mirrors SetA so both inputs share the same change detection.
		/// </summary>
		protected virtual void SetB( bool data )
		{
			bool triggerSocket;
			bool newResult;

			lock( SyncLock )
			{
				// The other input keeps its last value, which starts as false.
				m_inputB = data;

				// Update the last result if there was a change
				triggerSocket = UpdateLastResult( out newResult );
			}

			// Trigger the 'Y' socket with the new result iff the cached result changed
			if( triggerSocket )
			{
				TriggerSocket( YSocket, newResult );
			}
		}

		[NonSerialized]
		bool m_inputA;

		[NonSerialized]
		bool m_inputB;

		/// <summary>
		/// Null means no result has been sent yet, forcing the next update to trigger.
		/// </summary>
		[NonSerialized]
		bool? m_lastResult;

		/// <summary>
		/// Updates the result of the <see cref="LogicGate"/> operation when data on one of its inputs has changed.
		/// </summary>
		/// <param name="newResult">The updated result of the operation.</param>
		/// <returns><c>true</c> if the last result changed and hence the feature's 'Y' socket should be triggered; otherwise <c>false</c>.</returns>
		bool UpdateLastResult( out bool newResult )
		{
			// Get the updated result by invoking the method implemented by any derived class
			newResult = GetOutput( m_inputA, m_inputB );

			// The decision of whether to trigger the socket is being made at this point to reduce overhead - no need to go through FeatureBase.TriggerSocket
			// simply to find that the output hasn't changed
			bool triggerSocket = (m_lastResult != newResult || !m_lastResult.HasValue);

			// Cache the new result
			if( triggerSocket )
			{
				// Only stored on change, so repeated inputs giving the same result trigger Y
				// nothing further.
				m_lastResult = newResult;
			}

			return triggerSocket;
		}

		public override void Reset()
		{
			// Inputs A and B keep their values; only the cached result is cleared.
			base.Reset();

			// First time around, ensure the socket will be triggered initially
			m_lastResult = null;
		}
	}
}
