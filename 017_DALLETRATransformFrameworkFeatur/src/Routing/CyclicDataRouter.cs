using System;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Routing
{
	/// <summary>
	/// A feature that routes data in a round robin fashion out of its output sockets.
	/// </summary>
	[Serializable]
	[Feature( ResourceType=typeof(TextResources), UserFacing=true, TemplateNameKey="Template_CyclicDataRouter", DescriptionKey="Description_CyclicDataRouter" )]
	public class CyclicDataRouter<T> : DataRouter<T>
	{
		#region Constructors

		/// <summary>
		/// Initialises a new unnamed instance of the <see cref="CyclicDataRouter&lt;T&gt;"/> class.
		/// </summary>
		public CyclicDataRouter()
		{
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="CyclicDataRouter&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="name">The name of the feature.</param>
		public CyclicDataRouter( string name )
			: base( name )
		{
		}

		#endregion

		#region Overrides of DataRouter<T>

		/// <summary>
		/// Called in a round robin fashion to route data.
		/// </summary>
		/// <param name="data">The value to route to the next output socket in the round robin.</param>
		protected override void Signal( T data )
		{
			// The index read here is the one used for this call; the stored value always points at
			// the next socket.
			int outputIndex;
			int nextOutputIndex;

			// Lock might look unnecessary but it is required to correctly update CurrentOutputIndex
			lock ( SyncLock )
			{
				// Update the index of the current output
				outputIndex = CurrentOutputIndex;
				// Output indices run from 1, so with three outputs the sequence is 1, 2, 3, 1, 2,
				// and an index beyond the count also restarts at 1.
				nextOutputIndex = (outputIndex >= VariableOutputCount ? 1 : outputIndex + 1);

				// Read and write happen under one lock so concurrent signals each take a distinct
				// slot in the rotation.
				CurrentOutputIndex = nextOutputIndex;
			}

			// Construct the socket name
			string socketName = GetSocketName( OutputPrefix, outputIndex );

			// Trigger the output socket to route the data
			TriggerSocket( socketName, data );
		}

		#endregion
	}
}
