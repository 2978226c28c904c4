/*
 * Exposes a shared list through plugs for reading, searching, replacing, inserting and removing
 * items by index, with results sent out on the Value and Index sockets. Every plug fetches the
 * list from the base class with GetList and locks on that list object, so list work from different
 * plugs never overlaps. Index-based reads, writes and removals go through
 * PerformIndexedListOperation, which turns out-of-range and read-only failures into the
 * component's own error messages. Insert handles bad indexes differently: it clamps them to the
 * list's bounds instead of reporting an error.
 */
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;
using System;

namespace DALLETRA.TransformFramework.Features.Collections
{
    [FeatureAttribute(
        ResourceType = typeof(TextResources),
        UserFacing = true,
        TemplateNameKey = "Template_AdvancedItemList",
        DescriptionKey = "Description_AdvancedItemList")]
    [Serializable]
    [FeatureConnectorDescriptionAttribute("SetList", typeof(TextResources), "FCD_AdvancedItemList_SetList")]
    [FeatureConnectorDescriptionAttribute("GetValue", typeof(TextResources), "FCD_AdvancedItemList_GetValue")]
    [FeatureConnectorDescriptionAttribute("GetIndex", typeof(TextResources), "FCD_AdvancedItemList_GetIndex")]
    [FeatureConnectorDescriptionAttribute("SetValue", typeof(TextResources), "FCD_AdvancedItemList_SetValue")]
    [FeatureConnectorDescriptionAttribute("Insert", typeof(TextResources), "FCD_AdvancedItemList_Insert")]
    [FeatureConnectorDescriptionAttribute("RemoveAt", typeof(TextResources), "FCD_AdvancedItemList_RemoveAt")]
    [FeatureConnectorDescriptionAttribute("Value", typeof(TextResources), "FCD_AdvancedItemList_Value")]
    [FeatureConnectorDescriptionAttribute("Index", typeof(TextResources), "FCD_AdvancedItemList_Index")]
    public class AdvancedItemList<T> : ItemList<T>
    {
        #region Fields

        /// <summary>
        /// Cached Value socket, resolved lazily by ValueSocket; not serialised, so it is looked up
        /// again after deserialisation.
        /// </summary>
        [NonSerialized]
        private ISocket m_valueSocket;

        /// <summary>
        /// Cached Index socket, resolved lazily by IndexSocket and not serialised.
        /// </summary>
        [NonSerialized]
        private ISocket m_indexSocket;

        #endregion

        #region Constructors

        public AdvancedItemList()
        {
        }

        public AdvancedItemList(string name) : base(name)
        {
        }

        #endregion

        #region Overrides
        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            // Each plug name here matches a connector description on the class; renaming one means
            // updating both.
            this.AddPlug<IEnumerable<T>>("SetList", SetList);
            this.AddPlug<int>("GetValue", GetValue);
            this.AddPlug<T>("GetIndex", GetIndex);
            this.AddPlug<IndexedValue<T>>("SetValue", SetValue);
            this.AddPlug<IndexedValue<T>>("Insert", Insert);
            this.AddPlug<int>("RemoveAt", RemoveAt);
        }

        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();

            AddSocket<T>("Value");
            AddSocket<int>("Index");
        }

        protected ISocket ValueSocket
        {
            get
            {
                return m_valueSocket ?? (m_valueSocket = GetSocketByName("Value"));
            }
        }

        protected ISocket IndexSocket
        {
            get
            {
                return m_indexSocket ?? (m_indexSocket = GetSocketByName("Index"));
            }
        }

        #endregion

        #region Plugs

        protected virtual void SetList(IEnumerable<T> value)
        {
            // The input is copied into a new List, so later changes to the caller's sequence are
            // not seen; null is passed to the base unchanged.
            var list = value == null ? null : value.ToList();
            base.SetList(list);
        }

        protected virtual void GetValue(int index)
        {
            // Starts as default(T) and is replaced only by a successful read inside the locked
            // operation.
            var value = default(T);

            PerformIndexedListOperation(l =>
                                            {
                                                value = l[index];
                                            },
                                            index);

            TriggerSocket(ValueSocket, value);
        }

        /// <summary>
        /// Searches with List.IndexOf, which uses default equality and gives -1 when the item is
        /// absent, and emits that number on the Index socket.
        /// </summary>
        protected virtual void GetIndex(T data)
        {
            var list = GetList();
            int i;
            lock (list)
            {
                i = list.IndexOf(data);
            }

            TriggerSocket(IndexSocket, i);
        }

        protected virtual void SetValue(IndexedValue<T> indexedValue)
        {
            // Must lie between 0 and Count-1; anything else makes the setter throw, which is
            // reported as an invalid index.
            var idx = indexedValue.Index;

            PerformIndexedListOperation(l =>
                                            {
                                                l[idx] = indexedValue.Value;
                                            },
                                            idx);
        }

        protected virtual void Insert(IndexedValue<T> indexedValue)
        {
            var list = GetList();
            int count,
                correctedIndex;
            // Count is read and the item inserted under one lock, so another plug cannot change
            // the count between clamping and inserting.
            lock (list)
            {
                count = list.Count;
                correctedIndex = GetCorrectedIndex(indexedValue.Index, count);
                list.Insert(correctedIndex, indexedValue.Value);
            }
        }

        /// <summary>
        /// Clamps rather than rejects: with listCount 5, index -3 gives 0, index 9 gives 5
        /// (append), and index 2 stays 2.
        /// </summary>
        private static int GetCorrectedIndex(int index, int listCount)
        {
            if (index < 0)
            {
                return 0;
            }
            if (index > listCount)
            {
                return listCount;
            }
            return index;
        }

        /// <summary>
        /// Removes the item at the index; an index outside 0..Count-1 is reported through the
        /// invalid-index message.
        /// </summary>
        protected virtual void RemoveAt(int index)
        {
            PerformIndexedListOperation(l =>
                                            {
                                                l.RemoveAt(index);
                                            },
                                            index);
        }

        /// <summary>
        /// Runs the action while holding the list's lock and catches its exceptions after the lock
        /// is released.
        /// </summary>
        private void PerformIndexedListOperation(Action<List<T>> action, int index)
        {
            var list = GetList();
            try
            {
                lock (list)
                {
                    action(list);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // List<T> signals a bad index with ArgumentOutOfRangeException; the message
                // includes the index that was requested.
                Throw(string.Format(TextResources.ErrMsg_InvalidIndex, index), true);
            }
            catch (IndexOutOfRangeException)
            {
                Throw(string.Format(TextResources.ErrMsg_InvalidIndex, index), true);
            }
            catch (NotSupportedException)
            {
                // NotSupportedException is taken to mean the list cannot be modified.
                Throw(TextResources.ErrMsg_ReadOnlyList, true);
            }
        }

        #endregion
    }
}
