using System;
using System.Linq;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features
{
    /// <summary>
    /// Represents a transform that has a variable set of inputs, the input twin of
    /// <see cref="VariableOutputTransform"/>. Each input sets one bit of <see cref="InputTotaliser"/>
    /// when it is signalled; subclasses proceed once <see cref="AllBitsSet"/> is reached, or on
    /// every input when <see cref="Iterative"/> is set. Reset and the Iterate plug clear the
    /// totaliser for the next round.
    /// </summary>
    [Serializable]
    [FeatureConnectorDescription("Iterate", typeof(TextResources), "FCD_VariableInputTransform_Iterate")]
    public abstract class VariableInputTransform : Transform
    {
        #region Assigned in ctors

        protected static readonly string DefaultInputPrefix = "I";

        /// <summary>
        /// The minimum number of inputs.
        /// </summary>
        public static readonly int MinInputs = 2;

        /// <summary>
        /// The maximum number of inputs, one per bit of <see cref="InputTotaliser"/>.
        /// </summary>
        public static readonly int MaxInputs = 32;

        #endregion

        #region Fields

        private string m_inputPrefix;
        private int m_variableInputCount;
        private bool m_iterative;

        /// <summary>
        /// Plugs are kept after they are removed, so a later increase reuses them.
        /// </summary>
        private IPlug[] m_variableInputPlugs = new IPlug[MaxInputs];

        [NonSerialized]
        private uint m_inputTotaliser;

        #endregion

        #region Constructors

        protected VariableInputTransform()
            : base()
        { }

        protected VariableInputTransform(string name, int numOfInputs, string inputPrefix)
            : base(name)
        {
            InputPrefix = inputPrefix;
            VariableInputCount = numOfInputs;
        }

        protected override void Instantiate()
        {
            base.Instantiate();

            InputPrefix = DefaultInputPrefix;
            VariableInputCount = MinInputs;
        }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            AddPlug("Iterate", Iterate);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets/sets the prefix used for all input names.
        /// </summary>
        [LocalizedDescription(typeof(TextResources), "LD_VariableInputTransform_InputPrefix")]
        [LocalizedCategory(typeof(TextResources), "Category_Appearance")]
        public string InputPrefix
        {
            get { lock (SyncLock) return m_inputPrefix; }
            set
            {
                value = value.Trim();

                lock (SyncLock)
                {
                    if (m_inputPrefix != value)
                    {
                        // As for outputs, the prefix is kept only if every plug took its new name.
                        if (RenameInputs(value))
                            m_inputPrefix = value;
                        else
                            RenameInputs(m_inputPrefix);
                    }
                }
            }
        }

        /// <summary>
        /// Gets/sets the number of inputs.
        /// </summary>
        [LocalizedDescription(typeof(TextResources), "LD_VariableInputTransform_VariableInputCount")]
        [LocalizedCategory(typeof(TextResources), "Category_Appearance")]
        public int VariableInputCount
        {
            get { return m_variableInputCount; }
            set { SetInputs(value); }
        }

        /// <summary>
        /// Gets/sets whether every input proceeds at once instead of waiting for all inputs.
        /// </summary>
        [LocalizedDescription(typeof(TextResources), "LD_VariableInputTransform_Iterative")]
        public bool Iterative
        {
            get { lock (SyncLock) return m_iterative; }
            set { lock (SyncLock) m_iterative = value; }
        }

        /// <summary>
        /// Gets/sets the bits of the inputs signalled so far; input 1 is bit 0.
        /// </summary>
        protected uint InputTotaliser
        {
            get { return m_inputTotaliser; }
            set { m_inputTotaliser = value; }
        }

        /// <summary>
        /// Gets the value of <see cref="InputTotaliser"/> once every input has been signalled.
        /// </summary>
        protected uint AllBitsSet
        {
            get
            {
                int count = VariableInputCount;
                return count >= 32 ? uint.MaxValue : (1u << count) - 1;
            }
        }

        #endregion

        #region Operations

        public override void Reset()
        {
            base.Reset();

            lock (SyncLock)
                InputTotaliser = 0;
        }

        /// <summary>
        /// Starts the next round: the inputs signalled so far are forgotten.
        /// </summary>
        protected virtual void Iterate()
        {
            lock (SyncLock)
                InputTotaliser = 0;
        }

        protected virtual string GetPlugName(string prefix, int index)
        {
            // Example: prefix "I" and index 3 give "I3".
            return String.Format("{0}{1}", prefix, index);
        }

        private bool RenameInputs(string prefix)
        {
            bool renamedSuccessfully = true;

            for (int i = 0; i < MaxInputs; ++i)
            {
                IPlug plug = m_variableInputPlugs[i];

                if (plug != null)
                {
                    string name = GetPlugName(prefix, i + 1);

                    plug.UserName = name;

                    if (plug.UserName != name)
                        renamedSuccessfully = false;
                }
            }

            return renamedSuccessfully;
        }

        private void SetInputs(int numOfInputs)
        {
            if (numOfInputs < MinInputs || numOfInputs > MaxInputs)
                throw new ArgumentOutOfRangeException(String.Format("The number of inputs must be between {0} and {1} inclusive.", MinInputs, MaxInputs));

            int prevNumOfInputs = VariableInputCount;

            if (numOfInputs != prevNumOfInputs)
            {
                bool additiveChange = numOfInputs > prevNumOfInputs;
                int from = additiveChange ? prevNumOfInputs : numOfInputs;
                int to = (additiveChange ? numOfInputs : prevNumOfInputs) - 1;

                IPlug[] changedInputs = GetVariableInputPlugsInRange(from, to);

                var changing = new ApiChangingEventArgs(null, changedInputs, additiveChange);
                OnApiChanging(changing);

                // A listener may veto the change; the count then stays as it was.
                if (!changing.Cancel)
                {
                    foreach (IPlug input in changedInputs)
                    {
                        if (additiveChange)
                            AddPlug(input);
                        else
                            Remove(input);
                    }

                    OnApiChanged(new ApiChangedEventArgs(null, changedInputs, additiveChange));

                    m_variableInputCount = numOfInputs;

                    Reset();
                }
            }
        }

        private IPlug[] GetVariableInputPlugsInRange(int from, int to)
        {
            string prefix = InputPrefix;

            for (int i = from; i <= to; ++i)
            {
                if (m_variableInputPlugs[i] == null)
                {
                    // Plug indices are 1-based, matching the totaliser bits.
                    m_variableInputPlugs[i] = GetNewPlug(GetPlugName(prefix, i + 1), i + 1);
                }
            }

            return m_variableInputPlugs.Skip(from).Take(to - from + 1).ToArray();
        }

        /// <summary>
        /// Creates the plug for the input at the specified 1-based index.
        /// </summary>
        protected abstract IPlug GetNewPlug(string name, int index);

        #endregion
    }
}
