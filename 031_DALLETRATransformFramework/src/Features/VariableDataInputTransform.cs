/*
 * Adds typed inputs to a variable-input transform and decides, for each arriving value, whether to
 * hand it to Proceed: in iterative mode every value proceeds, otherwise only the value that
 * completes the set of inputs does.
 */
using System;

using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features
{
	[Serializable]
	[GenericParameter("T", typeof(Resources.TextResources), "GPD_VariableDataInputTransform_T")]
	public abstract class VariableDataInputTransform<T> : VariableInputTransform
	{
		#region - Construction Operations -

		protected VariableDataInputTransform() { }
		protected VariableDataInputTransform(string name, int numOfInputs) : this(name, numOfInputs, DefaultInputPrefix) { }
		protected VariableDataInputTransform(string name, int numOfInputs, string inputPrefix) : base(name, numOfInputs, inputPrefix) { }

		#endregion

		#region - Operations -

		protected override IPlug GetNewPlug(string name, int index)
		{
			return CreatePlug<T>(name, new GenericEventHandler<T, int>(InputSignalled), index);
		}

		protected virtual void InputSignalled(T data, int index)
		{
			bool proceed = false;

			lock (SyncLock)
			{
				if (Iterative)
				{
					proceed = true;
				}
				else if (InputTotaliser != AllBitsSet)	// Short-circuit evaluation.
				{
					// Shift binds looser than subtraction, so index is one-based here: input 3
					// sets bit 2, value 4. Once every bit is set, later inputs fail the check
					// above and are skipped.
					InputTotaliser |= 1u << index - 1;
					if (InputTotaliser == AllBitsSet)
					{
						proceed = true;
					}
				}
			}

			if (proceed)
			{
				Proceed(data);
			}
		}

		protected abstract void Proceed(T data);

		#endregion
	}
}
