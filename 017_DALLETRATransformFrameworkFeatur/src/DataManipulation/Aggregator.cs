/*
 * Gathers several input collections, one per numbered plug, and merges them into a single
 * IEnumerable<T> that is sent on the Out socket when Collate is signalled. The plug set comes from
 * the Collection property: each non-null type in it becomes a plug I1, I2, ... that accepts
 * IEnumerable of that type. ReceiveDataInput maps each plug's index to a column position through a
 * lazily built index map, and it stores the arriving collection in a typed InputColumn for that
 * position. Collate then walks all columns in step and converts each element to T. It builds the
 * rows into one list, clears the columns, and either triggers Out or reports an error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;
using DALLETRA.TypeConversion;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
    [Serializable]
    [FeatureCategory(typeof(TextResources),
        "Category_DataManipulation")]
    [Feature(ResourceType = typeof(TextResources),
        UserFacing = true,
        TemplateNameKey = "Template_Aggregator",
        DescriptionKey = "Description_Aggregator")]
    [FeatureConnectorDescription("Collate", typeof(TextResources), "FCD_Aggregator_Collate")]
    [FeatureConnectorDescription("Out", typeof(TextResources), "FCD_Aggregator_Out")]
    [GenericParameter("T", typeof(TextResources), "GPD_Aggregator_T")]
    public class Aggregator<T> : DynamicConnectorHost
    {
        #region Non-serialised state.
        [NonSerialized]
        private ISocket m_outSocket;
        /// <summary>
        /// Maps a plug's Index to its position in CurrentIndexedPlugs. Null means the map must be
        /// rebuilt, and rebuilding also replaces m_columns.
        /// </summary>
        [NonSerialized]
        private volatile Dictionary<int, int> m_indexMap;
        /// <summary>
        /// Holds one slot per indexed input plug. A slot is filled on the first data for that
        /// position and is emptied, but kept, after each Collate.
        /// </summary>
        [NonSerialized]
        private volatile InputColumn[] m_columns;
        #endregion

        // Public state.
        private TypeCollection m_collection;
        /// <summary>
        /// When true, Collate rejects inputs whose collections differ in length; when false,
        /// shorter collections are padded with default(T).
        /// </summary>
        private bool m_strict = true;

        public Aggregator()
            : base()
        {
        }
        public Aggregator(string name)
            : base(name)
        {
        }

        protected override void Instantiate()
        {
            base.Instantiate();

            m_collection = CreateDefaultTypeCollection();
        }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            // Collate is the trigger that merges whatever has been received so far.
            AddPlug("Collate", Collate);
        }

        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();

            AddSocket<IEnumerable<T>>("Out");
        }

        #region Properties

        protected ISocket OutSocket
        {
            get
            {
                // Looked up once and cached; the field is not serialised, so it is looked up again
                // after deserialisation.
                return m_outSocket ?? (m_outSocket = GetSocketByName("Out"));
            }
        }

        #region Public properties

        [LocalizedCategory(typeof(TextResources),
            "Category_Behaviour")]
        [DefaultValue(true)]
        [LocalizedDescription(typeof(TextResources),
            "LD_Aggregator_Strict")]
        public bool Strict
        {
            get
            {
                return m_strict;
            }
            set
            {
                m_strict = value;
            }
        }

        [LocalizedCategory(typeof(TextResources),
            "Category_Operation")]
        [LocalizedDescription(typeof(TextResources),
            "LD_Aggregator_Collection")]
        public TypeCollection Collection
        {
            get
            {
                // Returns a copy, so changing the returned collection alters nothing here; it must
                // be assigned back for the plugs to change.
                return m_collection.Clone();
            }
            set
            {
                // A null assignment falls back to the default collection rather than leaving none.
                m_collection = value ?? CreateDefaultTypeCollection();

                // Dropping the map makes GetIndexMap rebuild it, along with a fresh column array
                // for the new plug set, on the next data input.
                m_indexMap = null;
                ConfigurePlugs(m_collection);
            }
        }
        #endregion
        #endregion

        private TypeCollection CreateDefaultTypeCollection()
        {
            return new TypeCollection(32, typeof(T));
        }

        private void ConfigurePlugs(TypeCollection collection)
        {
            // Null entries are skipped, so plug numbering has no gaps: for types [int, null,
            // string] the plugs are I1 as IEnumerable<int> and I2 as IEnumerable<string>.
            Type[] types = collection.Types.Where(t => t != null).ToArray();

            if (types == null)
            {
                ChangeConnectorProfile(null, null);
                return;
            }

            var infos = new ConnectorInfo[types.Length];

            Type openGenericType = typeof(IEnumerable<>);

            for (int idx = 0; idx < types.Length; idx++)
            {
                string plugName = String.Format("I{0}", idx + 1);
                Type closedGenericType = openGenericType.MakeGenericType(types[idx]);
                infos[idx] = new ConnectorInfo(plugName, closedGenericType);
            }

            ChangeConnectorProfile(infos, null);
            // Each plug named in infos is moved to its array position, so I1 comes first and the
            // plug order matches the column order that Collate uses.
            EnsurePlugOrder(infos);
        }

        private void EnsurePlugOrder(ConnectorInfo[] infos)
        {
            for (int idx = 0; idx < infos.Length; idx++)
            {
                IPlug plug = GetPlugByName(infos[idx].Name);
                Move(plug, idx);
            }
        }

        private Dictionary<int, int> GetIndexMap()
        {
            // Double-checked locking: the volatile field is tested without the lock and again
            // under SyncLock, so only one thread builds the map.
            if (m_indexMap == null)
            {
                lock (SyncLock)
                {
                    if (m_indexMap == null)
                    {
                        var indexMap = new Dictionary<int, int>();

                        var inputPlugs = CurrentIndexedPlugs;

                        for (int r = 0; r < inputPlugs.Length; r++)
                        {
                            // Example: plugs with Index values 4 and 7 map to positions 0 and 1.
                            indexMap[inputPlugs[r].Index] = r;
                        }

                        // Rebuilding the map also discards any columns already received.
                        m_columns = new InputColumn[inputPlugs.Length];

                        // Published last, after m_columns is assigned, so a thread that sees the
                        // new map also finds the matching column array.
                        m_indexMap = indexMap;
                    }
                }
            }

            return m_indexMap;
        }

        private InputColumn GetColumn<TData>(int index)
        {
            var temp = m_columns[index];

            if (temp == null)
            {
                // The column is created from the first data's static type and reused; later data
                // for the same position goes into it through Set.
                temp = m_columns[index] = InputColumn.Create(typeof(TData));
            }

            return temp;
        }

        protected override void ReceiveSignalInput(int index)
        {
            // Indexed signal input is not accepted by this feature.
            throw new NotSupportedException();
        }

        protected override void ReceiveDataInput<TData>(TData data, int index)
        {
            var map = GetIndexMap();
            int mapped;
            // Indexes outside the current input plugs are ignored. Data received again for the
            // same plug before Collate replaces the earlier collection.
            if (map.TryGetValue(index, out mapped))
            {
                var column = GetColumn<TData>(mapped);

                column.Set(data);
            }
        }

        protected virtual void Collate()
        {
            int numberOfInputs = CurrentIndexedPlugs.Length;

            if (numberOfInputs == 0)
            {
                Throw(TextResources.ErrMsg_NoInputsConfigured, true);
            }

            // If no data has arrived since the map was rebuilt, every column is treated as empty.
            var columns = m_columns ?? new InputColumn[numberOfInputs];

            int min, max;
            // Null columns count as length 0, so a plug that received nothing makes min 0.
            GetMinAndMax(columns, out min, out max);

            // Example with Strict set: counts 3 and 2 give min 2 and max 3, so an error is
            // reported.
            if (Strict && min != max)
            {
                Throw(TextResources.ErrMsg_AggregatorMissingInputDataWithStrict, true);
            }

            bool successful = true;

            // Output is row-major: row k holds the k-th element of each column, in column order.
            // Example, non-strict, with columns A of 3 and B of 2: A0, B0, A1, B1, A2, default(T),
            // which is six items and equals the capacity of columns times max.
            var output = new List<T>(columns.Length * max);

            try
            {
                // Runs max rows. Exhausted columns yield default(T) rather than failing, so only a
                // missing converter or a failed conversion stops the loop.
                for (int idx = 0; idx < max; idx++)
                {
                    if (!ConvertAndAdd(columns, output))
                    {
                        successful = false;
                        break;
                    }
                }
            }
            finally
            {
                // Columns are cleared even if conversion fails or throws, so each Collate starts
                // from empty inputs; the column objects stay for reuse.
                ClearColumns(columns);
            }

            if (successful)
            {
                TriggerSocket(OutSocket, output.AsEnumerable());
            }
            else
            {
                // The partly built list is discarded and nothing is sent on Out.
                Throw(TextResources.ErrMsg_CannotConvertAll, true);
            }
        }

        private static void ClearColumns(InputColumn[] columns)
        {
            foreach (var col in columns)
            {
                if (col != null)
                {
                    col.Clear();
                }
            }
        }

        /// <summary>
        /// Appends one row to the list. It returns false at the first column that cannot convert,
        /// leaving a partial row in the list.
        /// </summary>
        private static bool ConvertAndAdd(InputColumn[] columns, List<T> list)
        {
            bool successful = true;

            for (int idx = 0; idx < columns.Length; idx++)
            {
                T t;

                var column = columns[idx];
                // A position that never received data contributes default(T) to every row.
                if (column == null)
                {
                    list.Add(default(T));
                    continue;
                }

                if (column.TryGetNext(out t))
                {
                    list.Add(t);
                }
                else
                {
                    successful = false;
                    break;
                }
            }

            return successful;
        }

        private static void GetMinAndMax(InputColumn[] columns, out int min, out int max)
        {
            min = columns.Min(c => c == null ? 0 : c.Count);
            max = columns.Max(c => c == null ? 0 : c.Count);
        }

        #region Inner classes

        /// <summary>
        /// Type-erased view of a column, so columns with different element types can share one
        /// array; T is the outer class's output type.
        /// </summary>
        private abstract class InputColumn
        {
            public abstract bool CanConvert
            {
                get;
            }

            public abstract void Set(object collection);
            public abstract int Count
            {
                get;
            }
            public abstract bool TryGetNext(out T t);
            public abstract void Clear();

            public static InputColumn Create(Type type)
            {
                // Takes the first generic argument of the data's static type, so IEnumerable<int>
                // gives InputColumn<int>; a non-generic type makes First throw.
                Type innerType = type.GetGenericArguments().First();
                Type genericType = typeof(Aggregator<>.InputColumn<>).MakeGenericType(typeof(T), innerType);
                return (InputColumn)Activator.CreateInstance(genericType);
            }
        }

        private sealed class InputColumn<TIn> : InputColumn
        {
            private DynamicTypeConverter<TIn, T> m_converter;
            private IEnumerable<TIn> m_collection;
            private IEnumerator<TIn> m_enumerator;

            public InputColumn()
            {
                // May yield null when no conversion from TIn to T exists; CanConvert then reports
                // false and TryGetNext fails.
                m_converter = ConverterFactory.GetConverter<TIn, T>();
            }

            public override bool CanConvert
            {
                get
                {
                    return m_converter != null;
                }
            }

            public override void Set(object collection)
            {
                m_collection = (IEnumerable<TIn>)collection;
                // Resetting the enumerator makes the next TryGetNext start at the first element of
                // the new collection.
                m_enumerator = null;
            }

            private IEnumerator<TIn> GetEnumerator()
            {
                if (m_enumerator == null && m_collection != null)
                {
                    m_enumerator = m_collection.GetEnumerator();
                }

                return m_enumerator;
            }

            public override int Count
            {
                get
                {
                    // Enumerates the whole collection on each call.
                    return m_collection != null ? m_collection.Count() : 0;
                }
            }

            public override bool TryGetNext(out T t)
            {
                if (!CanConvert)
                {
                    t = default(T);
                    return false;
                }

                var enumerator = GetEnumerator();

                // An exhausted or unset column reports success with default(T); this padding is
                // what lets non-strict mode merge unequal lengths.
                if (enumerator == null || !enumerator.MoveNext())
                {
                    t = default(T);
                    return true;
                }

                var s = enumerator.Current;

                bool conversionIssue;
                // The converter signals failure through conversionIssue; the value placed in t is
                // returned to the caller either way.
                t = m_converter.TryConvert(s, out conversionIssue);
                return !conversionIssue;
            }

            public override void Clear()
            {
                // Setting null drops both the collection and its enumerator, so Count becomes 0.
                Set(null);
            }
        }
        #endregion
    }
}
