using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using DALLETRA.Common;
using DALLETRA.Extensions;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework
{
    /// <summary>
    /// Provides a hierarchical element name.
    /// </summary>
    [Serializable]
    public class HierarchicalName : IHierarchicalName, IComparable<IHierarchicalName>
    {
        #region Constructors

        #region Public

        /// <summary>
        /// Instantiates an empty <see cref="HierarchicalName"/> instance.
        /// </summary>
        public HierarchicalName() : this(ElementOrder.Normal)
        {}

        /// <summary>
        /// Instantiates an empty <see cref="HierarchicalName"/> instance with the specified <see cref="Order"/>.
        /// </summary>
        /// <param name="order">The <see cref="ElementOrder"/> for this instance.</param>
        public HierarchicalName(ElementOrder order) : this((string[])null, order)
        {}

        /// <summary>
        /// Instantiates a new <see cref="HierarchicalName"/> instance from the specified array of strings.
        /// </summary>
        /// <param name="names">The names of the elements.</param>
        /// <param name="order">The <see cref="ElementOrder"/> indicating how the strings are ordered.</param>
        public HierarchicalName(string[] names, ElementOrder order)
        {
            // This must run before LoadNames, because AppendLeaf and AppendRoot lock on m_lockObj.
            Initialise();

            Order = order;
            // Names in any non-Normal order are read leaf-first and each is inserted at the front,
            // so storage is always root-to-leaf. For example, LeafToRoot ["c","b","a"] is stored
            // as [a,b,c].
            LoadNames(names, order);
        }

        #endregion

        private void LoadNames(string[] names, ElementOrder order)
        {
            if (names != null)
            {
                foreach (var name in names)
                {
                    if (order == ElementOrder.Normal)
                    {
                        AppendLeaf(name);
                    }
                    else
                    {
                        AppendRoot(name);
                    }
                }
            }
        }

        #region Deserialisation constructors

        /// <summary>
        /// m_lockObj is not serialized and comes back null, so it is recreated here before any
        /// method locks on it.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            Initialise();
        }

        private void Initialise()
        {
            m_lockObj = new object();
        } 

        #endregion

        #endregion

        #region IHierarchicalName Members

        /// <summary>
        /// Gets or sets the formatting order of the element name.
        /// </summary>
        public ElementOrder Order
        {
            get { return m_order; }
            set
            {
                // The value is validated before it is stored. Changing Order later changes
                // ToArray, ToString, Equals and the hash without touching the stored names.
                ArgumentValidator.CheckForInvalidEnum(typeof(ElementOrder), value, "value");
                m_order = value;
            }
        }

        /// <summary>
        /// Adds the element name to the root of the hierarchy.
        /// </summary>
        /// <param name="name">The element name to append to the root of the hierarchy.</param>
        public void AppendRoot(string name)
        {
            lock (m_lockObj)
            {
                // Inserting at index 0 shifts every existing element.
                m_names.Insert(0, name);
            }
        }

        /// <summary>
        /// Adds the element name to the leaf of the hierarchy.
        /// </summary>
        /// <param name="name">The element name to append to the leaf of the hierarchy.</param>
        public void AppendLeaf(string name)
        {
            lock (m_lockObj)
            {
                m_names.Add(name);
            }
        }

        /// <summary>
        /// Clears all element names.
        /// </summary>
        public void Clear()
        {
            lock (m_lockObj)
            {
                m_names.Clear();
            }
        }

        /// <summary>
        /// Gets the element names in hierarchy order (from root to leaf).
        /// </summary>
        /// <returns>The element names in hierarchy order (from root to leaf).</returns>
        public string[] ToArray()
        {
            string[] names;
            // The list is copied under the lock and reversed outside it, so the lock is held
            // briefly and the stored order is never changed.
            lock (m_lockObj)
            {
                names = m_names.ToArray();
            }

            if (Order == ElementOrder.LeafToRoot)
            {
                Array.Reverse(names);
            }

            return names;
        }

        #endregion

        #region Query Methods

        /// <summary>
        /// Gets the default separator used when generating <see cref="String"/> representations for the current
        /// <see cref="HierarchicalName"/> instance.
        /// </summary>
        public string DefaultSeparator
        {
            get { return s_defaultSeparator; }
        }

        /// <summary>
        /// Converts the name to a <see cref="String"/> representation using the default separator.
        /// </summary>
        /// <returns>The <see cref="String"/> representation of the name.</returns>
        public override string ToString()
        {
            return ToString(DefaultSeparator);
        }

        /// <summary>
        /// Converts the name to a <see cref="String"/> representation using the specified separator.
        /// </summary>
        /// <param name="separator">The separator.</param>
        /// <returns>The <see cref="String"/> representation of the name.</returns>
        public string ToString(string separator)
        {
            // A null separator joins names with nothing: ["a","b"] gives "ab", while the default
            // "." gives "a.b".
            separator = separator ?? String.Empty;
            var names = ToArray();
            return string.Join(separator, names);
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="DALLETRA.TransformFramework.Server.IHierarchicalName"/> to compare to this instance.</param>
        /// <returns><b>true</b> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <b>false</b>.</returns>
        public override bool Equals(object obj)
        {
            var name = obj as IHierarchicalName;
            if (name == null)
            {
                return false;
            }

            // Each side uses its own Order, so the same stored names with different orders are
            // usually unequal. Strings are compared ordinally.
            var fullMembers = ToArray();
            var otherMembers = name.ToArray();

            // The entire collections must agree
            return fullMembers.SequenceEqual(otherMembers);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. </returns>
        public override int GetHashCode()
        {
            // The hash follows both the contents and Order, so a name must not be changed while it
            // serves as a hash key.
            var names = ToArray();
            return HashCodeHelper.GetHashCode(names);
        }

        /// <summary>
        /// Compares the current instance with another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this instance.</param>
        /// <returns>
        /// A value that indicates the relative order of the objects being compared.
        /// The return value has these meanings: <ul>
        ///  <li>Less than zero - This instance precedes <b>other</b> in the sort order.</li>
        ///  <li> Zero - This instance occurs in the same position in the sort order as <b>other</b>.</li>
        ///  <li> Greater than zero - This instance follows <b>other</b> in the sort order.</li>
        /// </ul>
        /// </returns>
        public int CompareTo(IHierarchicalName other)
        {
            int retValue;
            // Null sorts before any name.
            if (other == null)
            {
                retValue = 1;
            }
            else
            {
                var currentItems = ToArray();
                var otherItems = other.ToArray();

                if (currentItems.Length == otherItems.Length)
                {
                    retValue = CompareEqualLengthArrays(currentItems, otherItems);
                }
                else
                {
                    // A shorter name sorts first whatever its content, so ["z"] precedes
                    // ["a","b"].
                    retValue = (currentItems.Length > otherItems.Length ? 1 : -1);
                }
            }

            return retValue;
        }

        private int CompareEqualLengthArrays(string[] items1, string[] items2)
        {
            var returnValue = 0;
            for (int i = 0; i < items1.Length; i ++)
            {
                // This uses the current culture's comparison, whereas Equals compares ordinally.
                returnValue = items1[i].CompareTo(items2[i]);
                if (returnValue != 0)
                {
                    break;
                }
            }

            return returnValue;
        }

        #endregion

        #region Private Members

        [NonSerialized]
        private object m_lockObj;

        private readonly List<string> m_names = new List<string>();
        private ElementOrder m_order;

        private static readonly string s_defaultSeparator = ".";

        #endregion
    }
}
