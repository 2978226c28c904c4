/*
 * Splits a flat sequence of T into rows whose width is the number of non-null types in Collection.
 * A TupleFactory turns the items into tuples, and all of them are sent at once on a single "Rows"
 * socket. Assigning Collection drops the cached factory and rebuilds the output connector to match
 * the new tuple type. Data enters only through the "In" plug.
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
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
    [FeatureAttribute(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_RowDisaggregator", DescriptionKey = "Description_RowDisaggregator")]
    [FeatureConnectorDescription("In", typeof(TextResources), "FCD_RowDisaggregator_In")]
    [FeatureConnectorDescription("Rows", typeof(TextResources), "FCD_RowDisaggregator_Rows")]
    [FeatureCategory(typeof(TextResources), "Category_DataManipulation")]
    [GenericParameter("T", typeof(TextResources), "GPD_RowDisaggregator_T")]
    [Serializable]
    public class RowDisaggregator<T>
        : DynamicConnectorHost
    {
        [NonSerialized]
        private TupleFactory<T> m_tupleFactory;

        private TypeCollection m_collection;
        private bool m_strict = true;

        public RowDisaggregator()
        { }

        public RowDisaggregator(string name)
            : base(name)
        { }


        protected override void Instantiate()
        {
            base.Instantiate();
            // A freshly instantiated feature starts with a default collection built from T.
            m_collection = CreateDefaultTypeCollection();
        }

        private TypeCollection CreateDefaultTypeCollection()
        {
            return new TypeCollection(32, typeof(T));
        }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            AddPlug<IEnumerable<T>>("In", Set);
        }

        protected virtual void Set(IEnumerable<T> items)
        {
            if (items == null)
            {
                Throw(TextResources.ErrMsg_NullEnumerableSequence, true);
            }

            // Collection returns a clone, so this count works on a copy taken for this call.
            TypeCollection collection = Collection;
            int numberOfDataTypes = collection.Types.Count(t => t != null);

            if (numberOfDataTypes == 0)
            {
                Throw(TextResources.ErrMsg_NoOutputsConfigured, true);
            }

            // countMatch is true when the item count is not a whole number of rows. For example, 7
            // items and 3 types gives 7 % 3 = 1, which Strict reports as a mismatch; 6 items gives
            // 0 and passes.
            bool countMatch = items.Count()%numberOfDataTypes > 0;
            if (Strict)
            {
                if (countMatch)
                {
                    Throw(TextResources.ErrMsg_DisaggregatorItemCountMismatchWithStrict, true);
                }
            }

            object tuples;
            TupleFactory<T> factory = GetFactory();
            // When CreateTuples returns false, the failure is reported through
            // ErrMsg_CannotConvertAll and nothing is sent.
            if (factory.CreateTuples(items, out tuples))
            {
                // Don't need re-entrant trigger.
                // Send it all at once.
                SocketHandler handler = CurrentSocketHandlers.First(); // Only one socket
                // ConfigureSockets creates at most one output connector, so the first handler is
                // the Rows socket.
                handler.TriggerSocket(tuples);
            }
            else
            {
                Throw(TextResources.ErrMsg_CannotConvertAll, true);
            }
        }

        private TupleFactory<T> GetFactory()
        {
            if (m_tupleFactory == null)
            {
                // Null types are skipped, so the row width here can be smaller than Types.Length,
                // matching the non-null count used for the Strict check.
                Type[] itemTypes = Collection.Types.Where(t => t != null).ToArray();
                // Returns null when no types are configured; Set only reaches this point after its
                // zero-type check.
                if (itemTypes != null && itemTypes.Any())
                {
                    m_tupleFactory = TupleFactory<T>.Create(itemTypes);
                }
            }
            return m_tupleFactory;
        }

        [LocalizedDescription(typeof(TextResources), "LD_RowDisaggregator_Strict")]
        [DefaultValue(true)]
        [LocalizedCategory(typeof(TextResources), "Category_Behaviour")]
        public bool Strict
        {
            get { return m_strict; }
            set { m_strict = value; }
        }

        [LocalizedDescription(typeof(TextResources), "LD_RowDisaggregator_Collection")]
        [LocalizedCategory(typeof(TextResources), "Category_Operation")]
        public TypeCollection Collection
        {
            // Returns a clone, so editing the returned collection changes nothing until it is
            // assigned back through the setter.
            get { return m_collection.Clone(); }
            set
            {
                m_collection = value ?? CreateDefaultTypeCollection();
                // The factory must be cleared before ConfigureSockets runs, because
                // ConfigureSockets calls GetFactory to read TupleType for the new connector.
                m_tupleFactory = null; // Kill off the cached factory
                ConfigureSockets(m_collection);
            }
        }

        private void ConfigureSockets(TypeCollection collection)
        {
            // Strip all nulls
            Type[] itemTypes = collection.Types.Where(t => t != null).ToArray();
            ConnectorInfo[] outputs;
            if (itemTypes == null || !itemTypes.Any())
            {
                // With no types configured, no output connectors are passed, rather than typing
                // one from a factory that would be null.
                outputs = null;
            }
            else
            {
                TupleFactory<T> factory = GetFactory();
                Type oType = typeof(IEnumerable<>).MakeGenericType(factory.TupleType);
                outputs = new[] { new ConnectorInfo("Rows", oType) };
            }
            ChangeConnectorProfile(null, outputs);
        }

        #region Overrides of DynamicConnectorHost

        protected override void ReceiveSignalInput(Int32 index)
        {
            // Input arrives only through the "In" plug, so the dynamic-connector input hooks
            // reject any call.
            throw new NotSupportedException();
        }

        protected override void ReceiveDataInput<TData>(TData data, Int32 index)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
