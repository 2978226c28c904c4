using System;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features
{
    /// <summary>
    /// A base class for all transforms that support a variable number of data inputs of a known type and 
    /// input signals to invoke execution of the transform.
    /// </summary>
    [Serializable]
    public abstract class VariableSignalInputTransform : VariableInputTransform
    {
        /// <summary>
        /// When overridden in a derived class, performs the core logic of the transform.
        /// </summary>
        protected abstract void Proceed();

        #region Constructors

        /// <summary>
        /// Instantiates a new <see cref="VariableSignalInputTransform"/>.
        /// </summary>
        protected VariableSignalInputTransform()
        {
        }

        /// <summary>
        /// Instantiates a new <see cref="VariableSignalInputTransform"/>.
        /// </summary>
        /// <param name="name">The name of the transform.</param>
        /// <param name="numOfInputs">The number of inputs.</param>
        protected VariableSignalInputTransform(string name, int numOfInputs) : this(name, numOfInputs,
            VariableInputTransform.DefaultInputPrefix)
        {
        }

        /// <summary>
        /// Instantiates a new <see cref="VariableSignalInputTransform"/>.
        /// </summary>
        /// <param name="name">The name of the transform.</param>
        /// <param name="numOfInputs">The number of inputs.</param>
        /// <param name="inputPrefix">A prefix for all the input names.</param>
        protected VariableSignalInputTransform(string name, int numOfInputs, string inputPrefix)
            : base(name, numOfInputs, inputPrefix)
        {
        }

        #endregion

        /// <summary>
        /// Gets a brand new <see cref="IPlug"/> instance with the specified name and index.
        /// </summary>
        /// <param name="name">The name for the plug.</param>
        /// <param name="index">The unique index that the plug occupies.</param>
        /// <returns>A new <see cref="IPlug"/> instance.</returns>
        protected override IPlug GetNewPlug(string name, int index)
        {
            // Every input plug routes a bare signal, carrying its index, to InputSignalled.
            return CreatePlug(name, new GenericEventHandler<int>(InputSignalled), index);
        }

        #region Execution Methods

        /// <summary>
        /// Called when one of the inputs is signalled.
        /// </summary>
        /// <param name="index">The index of the input that has been signalled.</param>
        /// <remarks>
        /// This method is thread-safe.
        /// </remarks>
        protected virtual void InputSignalled(int index)
        {
            var quoteReceived = false;

            lock (SyncLock)
            {
                // In iterative mode, every signal runs Proceed and the totaliser is left
                // untouched.
                if (Iterative)
                {
                    quoteReceived = true;
                }
                else if (InputTotaliser != AllBitsSet)
                {
                    // Mark the input totaliser bit for the specified index and
                    // see if all inputs have now been signalled.
                    InputTotaliser |= 1u << (index - 1);
                    if (InputTotaliser == AllBitsSet)
                    {
                        quoteReceived = true;
                    }
                }
            }

            // Only the signal that completes the set, decided under the lock, runs Proceed.
            // Proceed is called outside the lock, so SyncLock is not held while it runs.
            if (quoteReceived)
            {
                // Process.
                Proceed();
            }
        }

        #endregion
    }
}
