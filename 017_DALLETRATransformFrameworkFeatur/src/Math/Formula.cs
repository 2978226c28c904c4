/*
 * Evaluates a user-set expression over double inputs. Setting Calculation rebuilds one input plug
 * per formula parameter, and each plug writes its value into a shared input array. Each signal on
 * the Calculate plug compiles the expression on first use and sends the result on the Result
 * socket. Plugs are kept by parameter name, so a parameter that survives a formula change keeps
 * its plug and only its slot in the input array is remapped. A map from plug index to input slot
 * links the two numberings. The two dictionaries are not serialized directly; they are flattened
 * to lists before serializing and rebuilt afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.MathExpressions;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Math
{
    /// <summary>
    ///   Encapsulates a mathematical formula.  Inputs are received on plugs and the result produced on the Result socket.
    ///   Dynamic plugs are created based on the <see cref="Calculation"/> properties' formula.
    /// </summary>
    [FeatureConnectorDescription("Calculate", typeof(TextResources), "FCD_Formula_Calculate")]
    [FeatureConnectorDescription("Result", typeof(TextResources), "FCD_Formula_Result")]
    [FeatureCategory(typeof(TextResources), "Category_Math")]
    [Feature(TemplateNameKey = "Template_Formula", DescriptionKey = "Description_Formula", UserFacing = true, ResourceType = typeof(TextResources))]
    [Serializable]
    public class Formula : ConnectorHost
    {
        #region Construction

        /// <summary>
        ///   Creates a new Formula instance.
        /// </summary>
        public Formula()
            : base()
        {
        }

        /// <summary>
        ///   Creates a new Formula instance with the specified Name
        /// </summary>
        /// <param name="name">
        ///   The instance Name
        /// </param>
        public Formula(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Runs before serialization and fills the serialized list fields from the non-serialized
        /// dictionaries.
        /// </summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            // Fresh lists are built on every serialization, so entries from an earlier pass never
            // carry over.
            m_plugToFuncIndexMapList = new List<KeyValuePair<int, int>>();
            m_cachedDynamicPlugList = new List<KeyValuePair<string, IndexedPlug>>();

            // Only plugs of the current formula are saved. For example, after switching from (x,
            // y) to (y, z), the plug for x stays in the dictionary but is dropped here.
            HashSet<IPlug> plugs = new HashSet<IPlug>(m_indexedPlugs.Select(ip => ip.Plug));

            foreach (KeyValuePair<string, IndexedPlug> item in m_dynamicPlugs)
            {
                if (plugs.Contains(item.Value.Plug))
                {
                    m_cachedDynamicPlugList.Add(item);
                    int index = item.Value.Index;
                    // Each saved plug carries its own index-to-slot pair, so the map and the plug
                    // list stay in step.
                    m_plugToFuncIndexMapList.Add(new KeyValuePair<int, int>(index, m_plugToFuncIndexMap[index]));
                }
            }
        }

        /// <inheritdoc/>
        protected override void OnInstanceDeserialization(StreamingContext context)
        {
            // The base restore runs first. The fields below then rebuild the lookup state that was
            // not serialized.
            base.OnInstanceDeserialization(context);
            // This turns the saved list back into the name-keyed dictionary. The list is then
            // cleared because it is only needed for transport.
            m_dynamicPlugs = m_cachedDynamicPlugList.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            m_cachedDynamicPlugList = null;
            m_plugToFuncIndexMap = m_plugToFuncIndexMapList.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            m_plugToFuncIndexMapList = null;
            // The next new plug index is one past the largest surviving index, so new plugs never
            // reuse an existing index. For example, surviving keys {0, 3} give 4, and an empty map
            // gives 0.
            m_plugIndex = m_plugToFuncIndexMap.Count == 0 ? 0 : m_plugToFuncIndexMap.Keys.Max() + 1;
            // The inputs come back zero-filled, since received values are not serialized. The
            // compiled flag also comes back false, so the next Calculate recompiles.
            m_funcInputs = new double[m_paramCount];
        }

        #endregion

        #region Connector Hookups

        /// <summary>
        ///   Adds the default 'Calculate' plug
        /// </summary>
        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            // A signal on Calculate evaluates the formula with whatever inputs were last received.
            AddPlug("Calculate", new GenericEventHandler(this.Calculate));
        }

        /// <summary>
        ///   Adds the default 'Result' socket
        /// </summary>
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            // The Result socket carries one double per calculation.
            AddSocket<double>("Result");
        }

        #endregion

        #region Connectors

        /// <summary>
        ///   Gets the Result socket.
        /// </summary>
        protected ISocket ResultSocket
        {
            get
            {
                // The socket is looked up once and cached. The cache field is not serialized, so
                // the lookup repeats after deserialization.
                if (m_resultSocket == null)
                {
                    m_resultSocket = this.GetSocketByName("Result");
                }
                return m_resultSocket;
            }
        }

        #endregion

        #region Configuration

        /// <summary>
        ///   Gets or sets the formula to use in calculations
        /// </summary>
        [LocalizedDescription(typeof(TextResources), "LD_Formula_Calculation")]
        [DefaultValue(null)]
        public Operand Calculation
        {
            get
            {
                return m_calculation;
            }
            set
            {
                m_calculation = value;
                // The count must be updated before the array is sized and before any compile,
                // because Compile and Invoke both choose their delegate by this count.
                UpdateInputParamCount();
                // A new zero-filled array replaces the old one, so values received for the
                // previous formula are discarded.
                m_funcInputs = new double[m_paramCount];

                // The old plug set is captured before the list is replaced, so the difference
                // below can be computed.
                IPlug[] oldPlugs = m_indexedPlugs.Select(ip => ip.Plug).ToArray();
                // An unset or incomplete formula has no parameters and therefore no input plugs.
                if (value == null || !value.IsComplete)
                {
                    m_indexedPlugs = new IndexedPlug[0];
                }
                else
                {
                    // Parameter position i becomes the input slot. Plugs are reused or created by
                    // name through GetIndexedPlug.
                    m_indexedPlugs = value.GetParameterNames().Select((n, i) => this.GetIndexedPlug(n, i)).ToArray();
                }
                IPlug[] newPlugs = m_indexedPlugs.Select(ip => ip.Plug).ToArray();

                // Set differences mean that plugs kept across the change are neither removed nor
                // re-added, so their connections stay in place. For example, going from (x, y) to
                // (y, z) removes x and adds z.
                IPlug[] removePlugs = oldPlugs.Except(newPlugs).ToArray();
                IPlug[] addPlugs = newPlugs.Except(oldPlugs).ToArray();
                ApiChangeController cc = new ApiChangeController(this);
                cc.ChangeApi(removePlugs, null, addPlugs, null, true);

                // Any change invalidates the compiled delegate, so the next Calculate recompiles.
                m_compiled = false;
            }
        }

        /// <summary>
        /// The parameter count is 0 unless a complete formula is set.
        /// </summary>
        private void UpdateInputParamCount()
        {
            Operand calc = this.Calculation;
            m_paramCount = (calc == null || !calc.IsComplete) ? 0 : calc.ParameterCount;
        }

        #endregion

        #region Runtime Logic

        /// <summary>
        ///   Creates IndexedPlug for this formula
        /// </summary>
        private IndexedPlug GetIndexedPlug(string paramName, int funcIndex)
        {
            IndexedPlug result;
            // A plug already made for this name is reused, even one removed by an earlier formula
            // change, and only its target slot is updated.
            if (m_dynamicPlugs.TryGetValue(paramName, out result))
            {
                // The plug index stays fixed, while the slot follows the parameter's position in
                // the new formula. For example, y may move from slot 1 to slot 0.
                m_plugToFuncIndexMap[result.Index] = funcIndex;
                return result;
            }

            // A parameter name seen for the first time gets a new plug, which is remembered under
            // that name.
            result = CreateIndexedPlug(paramName, funcIndex);
            m_dynamicPlugs[paramName] = result;

            return result;
        }

        private IndexedPlug CreateIndexedPlug(string paramName, int funcIndex)
        {
            // The plug name is derived from the parameter name, with the host keeping it unique
            // among its connectors.
            string plugName = this.GetUniqueConnectorName(paramName);
            
            // Plug indexes only grow, so an index is never given to two plugs.
            int plugIndex = m_plugIndex++;
            m_plugToFuncIndexMap[plugIndex] = funcIndex;

            // The plug passes its own fixed index back to ReceiveInput with every value.
            IPlug plug = this.CreatePlug<double>(plugName, new GenericEventHandler<double, int>(ReceiveInput), plugIndex);
            IndexedPlug result = new IndexedPlug() {Plug = plug, Index = plugIndex };

            return result;
        }

        /// <summary>
        /// Translates the plug's index to its current slot and stores the value there, where it
        /// stays until overwritten or the formula changes.
        /// </summary>
        private void ReceiveInput(double value, int index)
        {
            int funcIndex = m_plugToFuncIndexMap[index];
            m_funcInputs[funcIndex] = value;
        }

        /// <summary>
        /// Called on the Calculate plug; evaluates the formula and triggers the Result socket
        /// </summary>
        protected virtual void Calculate()
        {
            // The array reference is taken once, so this evaluation uses one array even if the
            // formula is replaced meanwhile.
            double[] inputs = m_funcInputs;
            if (!m_compiled)
            {
                bool compileFailed = false; //This is so no exceptions are thrown inside of the lock
                // Double-checked locking on the volatile flag means only one caller compiles,
                // while callers after that skip the lock.
                lock (this.SyncLock)
                {
                    if (!m_compiled)
                    {
                        m_compiled = this.Compile();
                        compileFailed = !m_compiled;
                    }
                }
                // The failure is reported outside the lock, after the flag has stayed false.
                if (compileFailed)
                {
                    this.Throw(TextResources.ErrMsg_CalculationNotSet, true);
                }
            }
            double result = 0d;
            try
            {
                // Errors raised while evaluating are reported together with the caught exception.
                result = this.Invoke(inputs);
            }
            catch(Exception ex)
            {
                this.Throw("The calculation could not be performed.", ex, true);
            }

            this.TriggerSocket<double>(ResultSocket, result);
        }

        /// <summary>
        /// Returns false for an unset or incomplete formula, and otherwise compiles and returns
        /// true.
        /// </summary>
        private bool Compile()
        {
            Operand calc = this.Calculation;
            if (calc == null || !calc.IsComplete)
            {
                return false;
            }

            this.Compile(calc);
            return true;
        }

        /// <summary>
        /// Picks the delegate field by parameter count: counts 0 to 12 get a typed delegate, and
        /// larger counts get a general one. Invoke must switch on the same count.
        /// </summary>
        private void Compile(Operand op)
        {
            switch (m_paramCount)
            {
                case 0:
                    m_func0 = op.CompileForZeroParams();
                    return;
                case 1:
                    m_func1 = op.CompileForOneParam();
                    return;
                case 2:
                    m_func2 = op.CompileForTwoParams();
                    return;
                case 3:
                    m_func3 = op.CompileForThreeParams();
                    return;
                case 4:
                    m_func4 = op.CompileForFourParams();
                    return;
                case 5:
                    m_func5 = op.CompileForFiveParams();
                    return;
                case 6:
                    m_func6 = op.CompileForSixParams();
                    return;
                case 7:
                    m_func7 = op.CompileForSevenParams();
                    return;
                case 8:
                    m_func8 = op.CompileForEightParams();
                    return;
                case 9:
                    m_func9 = op.CompileForNineParams();
                    return;
                case 10:
                    m_func10 = op.CompileForTenParams();
                    return;
                case 11:
                    m_func11 = op.CompileForElevenParams();
                    return;
                case 12:
                    m_func12 = op.CompileForTwelveParams();
                    return;
                // Above 12 parameters, one general delegate is used and later called through
                // DynamicInvoke.
                default:
                    m_delMultiple = op.CompileForMultipleParams();
                    return;
            }
        }

        /// <summary>
        /// Calls the delegate that Compile filled for the same parameter count, passing inputs[0]
        /// to inputs[n-1] in slot order.
        /// </summary>
        private double Invoke(double[] inputs)
        {
            switch (m_paramCount)
            {
                case 0:
                    return m_func0();
                case 1:
                    return m_func1(inputs[0]);
                case 2:
                    return m_func2(inputs[0], inputs[1]);
                case 3:
                    return m_func3(inputs[0], inputs[1], inputs[2]);
                case 4:
                    return m_func4(inputs[0], inputs[1], inputs[2], inputs[3]);
                case 5:
                    return m_func5(inputs[0], inputs[1], inputs[2], inputs[3], inputs[4]);
                case 6:
                    return m_func6(inputs[0], inputs[1], inputs[2], inputs[3], inputs[4], inputs[5]);
                case 7:
                    return m_func7(inputs[0], inputs[1], inputs[2], inputs[3], inputs[4], inputs[5], inputs[6]);
                case 8:
                    return m_func8(inputs[0], inputs[1], inputs[2], inputs[3], inputs[4], inputs[5], inputs[6], inputs[7]);
                case 9:
                    return m_func9(inputs[0], inputs[1], inputs[2], inputs[3], inputs[4], inputs[5], inputs[6], inputs[7], inputs[8]);
                case 10:
                    return m_func10(inputs[0], inputs[1], inputs[2], inputs[3], inputs[4], inputs[5], inputs[6], inputs[7], inputs[8], inputs[9]);
                case 11:
                    return m_func11(inputs[0], inputs[1], inputs[2], inputs[3], inputs[4], inputs[5], inputs[6], inputs[7], inputs[8], inputs[9], inputs[10]);
                case 12:
                    return m_func12(inputs[0], inputs[1], inputs[2], inputs[3], inputs[4], inputs[5], inputs[6], inputs[7], inputs[8], inputs[9], inputs[10], inputs[11]);
                default:
                    // Each double is boxed into an object array for the general delegate, and the
                    // result is cast back to double.
                    return (double)m_delMultiple.DynamicInvoke(inputs.Cast<object>().ToArray());
            }
        }

        #endregion

        /// <summary>
        /// These are the plugs of the current formula in parameter order. This field is serialized,
        /// and OnSerializing uses it to decide which dynamic plugs to save.
        /// </summary>
        private IndexedPlug[] m_indexedPlugs = new IndexedPlug[0];
        /// <summary>
        /// This is the serialized form of the plug index to slot map. It is filled only around
        /// serialization.
        /// </summary>
        private List<KeyValuePair<int, int>> m_plugToFuncIndexMapList;
        /// <summary>
        /// Maps parameter names to their plugs. It keeps plugs from earlier formulas too, so they
        /// can be reused.
        /// </summary>
        [NonSerialized]
        private Dictionary<string, IndexedPlug> m_dynamicPlugs = new Dictionary<string, IndexedPlug>();
        /// <summary>
        /// Maps a plug's fixed index to its current slot in the input array.
        /// </summary>
        [NonSerialized]
        private Dictionary<int, int> m_plugToFuncIndexMap = new Dictionary<int, int>();
        [NonSerialized]
        private ISocket m_resultSocket;
        private Operand m_calculation;
        private int m_paramCount;
        /// <summary>
        /// This is the serialized form of the dynamic plugs. It is cleared after deserialization.
        /// </summary>
        private List<KeyValuePair<string, IndexedPlug>> m_cachedDynamicPlugList;
        /// <summary>
        /// Holds the next plug index to hand out. It is recomputed after deserialization.
        /// </summary>
        private int m_plugIndex;
        [NonSerialized]
        private double[] m_funcInputs;
        /// <summary>
        /// Volatile so that the unlocked check in Calculate sees a compile finished on another
        /// thread.
        /// </summary>
        [NonSerialized]
        private volatile bool m_compiled;
        [NonSerialized]
        private Func<double> m_func0;
        [NonSerialized]
        private Func<double, double> m_func1;
        [NonSerialized]
        private Func<double, double, double> m_func2;
        [NonSerialized]
        private Func<double, double, double, double> m_func3;
        [NonSerialized]
        private Func<double, double, double, double, double> m_func4;
        [NonSerialized]
        private Func<double, double, double, double, double, double> m_func5;
        [NonSerialized]
        private Func<double, double, double, double, double, double, double> m_func6;
        [NonSerialized]
        private Func<double, double, double, double, double, double, double, double> m_func7;
        [NonSerialized]
        private Func<double, double, double, double, double, double, double, double, double> m_func8;
        [NonSerialized]
        private Func<double, double, double, double, double, double, double, double, double, double> m_func9;
        [NonSerialized]
        private Func<double, double, double, double, double, double, double, double, double, double, double> m_func10;
        [NonSerialized]
        private Func<double, double, double, double, double, double, double, double, double, double, double, double> m_func11;
        [NonSerialized]
        private Func<double, double, double, double, double, double, double, double, double, double, double, double, double> m_func12;
        [NonSerialized]
        private Delegate m_delMultiple;

        /// <summary>
        /// Pairs a plug with the fixed index it reports to ReceiveInput.
        /// </summary>
        [Serializable]
        private struct IndexedPlug
        {
            public IPlug Plug;
            public int Index;
        }
    }
}
