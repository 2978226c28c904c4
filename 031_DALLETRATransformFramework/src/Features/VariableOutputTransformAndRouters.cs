using System;
using System.Linq;
using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;
using System.Runtime.Serialization;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features
{
    /// <summary>
    /// Represents a transform that has a variable set of outputs.
    /// The number of outputs is restricted to the range between <see cref="MinOutputs"/> and <see cref="MaxOutputs"/>.
    /// </summary>
    [Serializable]
    public abstract class VariableOutputTransform : Transform
    {        
        #region Assigned in ctors

		protected static readonly string DefaultOutputPrefix = "O"; 

		/// <summary>
		/// The minimum number of outputs that a router can have.
		/// </summary>
		public static readonly int MinOutputs = 2;

		/// <summary>
		/// The maximum number of outputs that a router can have.
		/// </summary>
		public static readonly int MaxOutputs = 32;

        #endregion

        #region Assigned in Initialise()

		/// <summary>
		/// Set through OutputPrefix in Instantiate; the property trims the value and renames any
		/// sockets already created.
		/// </summary>
		private string m_outputPrefix;
		private int m_variableOutputCount;
        private ISocket[] m_persistedOutputSockets;

        #endregion

        #region Non-assigned, non-dependent non-serialized fields

        /// <summary>
        /// Rebuilt with MaxOutputs slots by InitialiseNonSerialisedState; only the first
        /// VariableOutputCount slots travel through serialisation, via m_persistedOutputSockets.
        /// </summary>
        [NonSerialized]
        private ISocket[] m_variableOutputSockets;

        #endregion

        /// <summary>
		/// Default ctor for the <see cref="VariableOutputTransform"/> type.
        /// </summary>
        protected VariableOutputTransform()
            : base()
        { }

        /// <summary>
        /// Named ctor for the <see cref="VariableOutputTransform"/> type.
        /// </summary>
        /// <param name="name">The name for this <see cref="VariableOutputTransform"/> instance.</param>
        protected VariableOutputTransform(string name)
            : base(name)
        { }

        /// <summary>
        /// Shared construction behaviour.
        /// </summary>
        protected override void Instantiate()
        {
            base.Instantiate();

			// Runs before any socket exists, so RenameOutputs finds only null slots and the prefix
			// is simply stored.
			OutputPrefix = DefaultOutputPrefix;
			// SetOutputs creates sockets for indices from the current count up to MinOutputs - 1,
			// so at least MinOutputs outputs exist after construction.
			VariableOutputCount = MinOutputs;
        }

        /// <summary>
        /// Initialises all state which is not serialised during object serialisation.
        /// </summary>
        protected override void InitialiseNonSerialisedState()
        {
            base.InitialiseNonSerialisedState();

            this.m_variableOutputSockets = new ISocket[MaxOutputs];
        }
		
		/// <summary>
        /// Initialises <see cref="VariableOutputTransform"/> state.
        /// </summary>
        /// <param name="numOfOutputs">The number of required output channels.</param>
        /// <param name="outputPrefix">The prefix used for all output channel names.</param>
        private void Initialise(int numOfOutputs, string outputPrefix)
        {
            OutputPrefix = outputPrefix;
            VariableOutputCount = numOfOutputs;
        }

		/// <summary>
		/// Gets/sets the prefix used for all output channel names.
		/// </summary>
		[LocalizedDescription(typeof(TextResources), "LD_VariableOutputTransform_OutputPrefix")]
		[LocalizedCategory(typeof(TextResources), "Category_Appearance")]
		public string OutputPrefix
		{
			get { lock (SyncLock) return m_outputPrefix; }
			set 
			{
				// A null prefix throws NullReferenceException here, before the lock is taken.
				value = value.Trim();

                lock (SyncLock)
                {
					if (m_outputPrefix != value)
					{
						// The stored prefix changes only if every existing socket accepted its new
						// name; otherwise each socket is renamed back with the old prefix.
						if (RenameOutputs(value))
							m_outputPrefix = value;
						else
							RenameOutputs(m_outputPrefix); // Try to reset back to previous name if user renaming failed.
					}
                }
			}
		}

		private bool RenameOutputs(string prefix)
		{
			bool renamedSuccessfully = true;

			for (int i = 0; i < MaxOutputs; ++i)
			{
				ISocket socket = m_variableOutputSockets[i];

				if (socket != null)
				{
					// Socket names are 1-based: slot 0 with prefix "O" becomes "O1".
					string name = GetSocketName(prefix, i + 1);

					socket.UserName = name;

					// Reading the name back detects a rename that the socket refused or altered.
					if (socket.UserName != name)
						renamedSuccessfully = false;
				}
			}

			return renamedSuccessfully;
		}

        protected override void OnConnectorUserNameChanging(ConnectorUserNameChangingEventArgs e)
        {
            lock (SyncLock)
            {}
        }

		protected virtual string GetSocketName(string prefix, int index)
		{
			// Example: prefix "O" and index 3 give "O3".
			return String.Format("{0}{1}", prefix, index);
		}

		/// <summary>
		/// Gets/sets the number of output channels.
		/// </summary>
		[LocalizedDescription(typeof(TextResources), "LD_VariableOutputTransform_VariableOutputCount")]
		[LocalizedCategory(typeof(TextResources), "Category_Appearance")]
		public int VariableOutputCount
		{
			get { return m_variableOutputCount; }
			set { SetOutputs(value); }
		}

		/// <summary>
		/// Sets the number of required output channels.
		/// </summary>
		/// <param name="numOfOutputs">The number of required output channels.</param>
		/// <exception cref="ArgumentOutOfRangeException"><see cref="numOfOutputs"/> is less than <see cref="MinOutputs"/> and/or greater than <see cref="MaxOutputs"/>.</exception>
		private void SetOutputs(int numOfOutputs)
		{
			// Valid counts run from 2 to 32 inclusive; any other value throws and leaves the
			// outputs untouched.
			if (numOfOutputs < MinOutputs || numOfOutputs > MaxOutputs)
				throw new ArgumentOutOfRangeException(String.Format("The number of outputs must be between {0} and {1} inclusive.", MinOutputs, MaxOutputs));

			// Sockets above the count stay in the array after removal, so a later increase reuses
			// them instead of creating new ones.
			int prevNumOfOutputs = VariableOutputCount;

			if (numOfOutputs != prevNumOfOutputs)
			{
				bool change;

				if (numOfOutputs > prevNumOfOutputs)
				{
					// Adding outputs.
					int firstIndexInChangeRange = prevNumOfOutputs;
					// Growing from 2 to 5 changes indices 2 through 4, which become sockets "O3"
					// to "O5".
					int lastIndexInChangeRange = numOfOutputs - 1;
					
					change = ChangeOutputs(firstIndexInChangeRange, lastIndexInChangeRange, additiveChange: true, action: s => AddSocket(s));
				}
				else
				{
					// Removing outputs.
					int firstIndexInChangeRange = numOfOutputs;
					// Shrinking from 5 to 2 removes indices 2 through 4.
					int lastIndexInChangeRange = prevNumOfOutputs - 1;
					
					change = ChangeOutputs(firstIndexInChangeRange, lastIndexInChangeRange, additiveChange: false, action: s => Remove(s));
				}

				// When a listener cancelled the change, the count stays as it was and no Reset
				// happens.
				if (change)
				{
					this.m_variableOutputCount = numOfOutputs;

					// Reset runs only after a successful change, so derived state (for example the
					// router's current index) cannot point at a removed output.
					Reset();
				}
			}
		}

		private bool ChangeOutputs(int from, int to, bool additiveChange, Action<ISocket> action)
		{
			// Get the range of affected outputs.
			ISocket[] changedOutputs = GetVariableOutputSocketsInRange(from, to);

			// Give post-compose transforms an opportunity to prevent the change.
			bool eventCompletedSuccessfully = !RaiseApiChangingEvent(changedOutputs, additiveChange);

			// The action runs on every socket in the range, and Changed is raised, only when
			// Changing was not cancelled.
			if (eventCompletedSuccessfully)
			{
				foreach (ISocket output in changedOutputs)
					action(output);
				
				RaiseApiChangedEvent(changedOutputs, additiveChange);
			}

			return eventCompletedSuccessfully;
		}

		private bool RaiseApiChangingEvent(ISocket[] changedSockets, bool additiveChange)
		{
			var e = new ApiChangingEventArgs(changedSockets, null, additiveChange);

			OnApiChanging(e);

			// Cancel is true when a listener vetoed the change; ChangeOutputs inverts it into a
			// success flag.
			return e.Cancel;
		}

		private void RaiseApiChangedEvent(ISocket[] changedSockets, bool additiveChange)
		{
			var e = new ApiChangedEventArgs(changedSockets, null, additiveChange);
			
			OnApiChanged(e);
		}

        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            // Only the active sockets are persisted; spare sockets beyond the count are dropped on
            // serialisation.
            m_persistedOutputSockets = new ISocket[VariableOutputCount];
            System.Array.Copy(m_variableOutputSockets, m_persistedOutputSockets, VariableOutputCount);
        }

        protected override void OnInstanceDeserialization(StreamingContext context)
        {
            base.OnInstanceDeserialization(context);
            // m_variableOutputSockets must already be re-created with MaxOutputs slots, by
            // InitialiseNonSerialisedState, before this copy.
            System.Array.Copy(m_persistedOutputSockets, m_variableOutputSockets, VariableOutputCount);
            // The temporary array is cleared so that it does not hold references once the sockets
            // are restored.
            m_persistedOutputSockets = null;
        }

        private  ISocket[] GetVariableOutputSocketsInRange(int from, int to)
        {
            PopulateArrayElementsIfNecessary(from, to);

            // The range is inclusive, so from 2 to 4 yields 3 sockets.
            return m_variableOutputSockets.Skip(from).Take(to - from + 1).ToArray();
        }

        private void PopulateArrayElementsIfNecessary(int from, int to)
        {
            string prefix = OutputPrefix; // cache for performance.

            for (int i = from; i <= to; ++i)
            {
                // Existing sockets are kept, so re-adding an output keeps its old socket object.
                if (m_variableOutputSockets[i] == null)
                {
                    string socketName = GetSocketName(prefix, i + 1);
                    m_variableOutputSockets[i] = GetNewVariableOutputSocket(socketName);
                }
            }
        }

        protected abstract ISocket GetNewVariableOutputSocket(string name);
    }

	/// <summary>
	/// Represents a <see cref="Transform" /> whose purpose is to push its input out of one of its outputs.
	/// </summary>
    [Serializable]
    [FeatureCategory(typeof(TextResources), "Category_Routing")]
    public abstract class Router : VariableOutputTransform
	{
		/// <summary>
		/// Output indices are 1-based; 1 is the first output.
		/// </summary>
		private int m_currentOutputIndex = 1;

		/// <summary>
		/// Default ctor for the <see cref="Router"/> type.
		/// </summary>
		protected Router()
		{ }

		/// <summary>
		/// Named ctor for the <see cref="Router"/> type.
		/// </summary>
		/// <param name="name">The name for this <see cref="Router"/> instance.</param>
		protected Router(string name)
			: base(name)
		{ }

		/// <summary>
		/// Gets/sets the current output channel index.
		/// </summary>
		[LocalizedDescription(typeof(TextResources), "LD_SignalRouter_CurrentOutputIndex")]
		public int CurrentOutputIndex
		{
			get { lock(SyncLock) return m_currentOutputIndex; }
			set { SetCurrentOutputIndex(value, false); }
		}

		/// <summary>
		/// Sets the current output channel index.
		/// </summary>
		/// <param name="index">The new output channel index.</param>
		/// <param name="triggerErrorSocket">The output error channel will be triggered if both this flag is set and the index is invalid.</param>
		protected virtual void SetCurrentOutputIndex(int index, bool triggerErrorSocket)
		{
			int maxIndex;

			bool invalidIndex;

			lock (SyncLock)
			{
				maxIndex = VariableOutputCount;

				// Valid indices run from 1 to VariableOutputCount inclusive.
				invalidIndex = index < 1 || index > maxIndex;

				// An invalid index leaves the current index unchanged.
				if (!invalidIndex)
					m_currentOutputIndex = index;
			}

			// Throw is called outside the lock so that error handling does not run while SyncLock
			// is held.
			if (invalidIndex)
			{
				string message = String.Format(TextResources.ErrMsg_InvalidOutputChannelIndex, maxIndex);

				Throw(message, triggerErrorSocket);
			}
		}

		/// <summary>
		/// Returns the this <see cref="Router"/> instance to its default state with regards to the transformation process.
		/// </summary>
		public override void Reset()
		{
			base.Reset();

			// Set without SyncLock, unlike the CurrentOutputIndex setter.
			m_currentOutputIndex = 1;
		}
	}

	/// <summary>
	/// Represents signal <see cref="Router" />.
	/// </summary>
    [Serializable]
    [FeatureConnectorDescription("I", typeof(TextResources), "FCD_SignalRouter_I")]
    public abstract class SignalRouter : Router
    {
        protected SignalRouter() { }

        protected SignalRouter(string name)
            : base(name)
        { }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            AddPlug("I", Signal);
        }

        protected override ISocket GetNewVariableOutputSocket(string name)
        {
            return CreateSocket(name);
        }

        protected abstract void Signal();
    }

	/// <summary>
	/// Represents data <see cref="Router" />.
	/// </summary>
	/// <typeparam name="T">The type of object that this <see cref="DataRouter{T}"/> processes.</typeparam>
    [Serializable]
    [FeatureConnectorDescription("I", typeof(TextResources), "FCD_DataRouter_I")]
    [GenericParameter("T", typeof(TextResources), "GPD_DataRouter_T")]
    public abstract class DataRouter<T> : Router
    {
        protected DataRouter() { }

        protected DataRouter(string name)
            : base(name)
        { }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            AddPlug<T>("I", Signal);
        }

        protected override ISocket GetNewVariableOutputSocket(string name)
        {
            return CreateSocket<T>(name);
        }

        protected abstract void Signal(T data);
    }
}
