namespace DALLETRA.TransformFramework.Features.Collections
{
    using System;
    using System.Linq;

    using DALLETRA.Resources;

    /// <summary>
    /// Represents a collection of items that are all of a specific type.
    /// </summary>
    public sealed class ItemCollection
    {
        /// <summary>
        /// Stores the items.
        /// </summary>
        private object[] m_items = new object[0];


        /// <summary>
        /// Initializes a new instance of the <see cref="ItemCollection"/> class.
        /// </summary>
        /// <param name="itemType">The type of the items.</param>
        internal ItemCollection(Type itemType)
        {
            // The item type is fixed at construction. Every later Items assignment is checked
            // against it.
            ItemType = itemType;
        }

        /// <summary>
        /// Gets the type of the items.
        /// </summary>
        public Type ItemType
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        public object[] Items
        {
            get
            {
                return m_items;
            }
            set
            {
                if (value == null)
                {
                    // A null assignment becomes an empty array, so Items is never null.
                    m_items = new object[0];
                    return;
                }

                // Validation happens before assignment, so a rejected array leaves the previous
                // items in place.
                CheckItems(value);
                // The array is stored by reference, not copied. Clone passes the same array to the
                // new instance.
                m_items = value;
            }
        }

        /// <summary>
        /// Checks that the supplied items are compatible with the item type.
        /// </summary>
        /// <param name="items">The items to check.</param>
        private void CheckItems(object[] items)
        {
            Type itemType = ItemType;
            bool isValueType = itemType.IsValueType;
            foreach (object item in items)
            {
                // Nullable types count as value types. For example, with ItemType int? a null item
                // is rejected.
                if (isValueType && item == null)
                    throw new InvalidOperationException("Null values are not allowed.");

                // Derived types are accepted. For example, ItemType object accepts a string item.
                if (item != null && !itemType.IsAssignableFrom(item.GetType()))
                    throw new InvalidOperationException("One or more of the encapsulated items are of the wrong type.");
            }
        }

        /// <summary>
        /// Returns a string that represents the collection.
        /// </summary>
        /// <returns>A placeholder text when there are items; otherwise an empty string.</returns>
        public override string ToString()
        {
            // A non-empty collection shows a placeholder. An empty one shows an empty string.
            if (Items.Length != 0)
                return TextResources.ListTextPlaceholder;
            return string.Empty;
        }

        /// <summary>
        /// Creates a copy of the collection.
        /// </summary>
        /// <returns>A new <see cref="ItemCollection"/>.</returns>
        public ItemCollection Clone()
        {
            return new ItemCollection(ItemType) { Items = Items };
        }

        /// <summary>
        /// Checks that the supplied collection supports items of type T.
        /// </summary>
        /// <typeparam name="T">The required item type.</typeparam>
        /// <param name="itemCollection">The collection to check.</param>
        public static void CheckType<T>(ItemCollection itemCollection)
        {
            // This requires exact type equality, which is stricter than CheckItems. A collection
            // of object fails CheckType<string>. A null collection passes.
            if (itemCollection != null && itemCollection.ItemType != typeof(T))
                throw new InvalidOperationException("The supplied value does not support items of the required type.");
        }

        /// <summary>
        /// Gets an item collection holding the supplied parameter values.
        /// </summary>
        /// <typeparam name="T">The type of the items.</typeparam>
        /// <param name="existingCollection">The existing collection.</param>
        /// <param name="items">The items.</param>
        /// <returns>The item collection.</returns>
        public static ItemCollection GetParamValuesItemCollection<T>(ref ItemCollection existingCollection, T[] items)
        {
            CheckType<T>(existingCollection);
            if (existingCollection == null)
                existingCollection = new ItemCollection(typeof(T));

            // A null items array yields an empty collection. An existing instance is reused, and
            // the ref parameter is replaced only when it was null.
            existingCollection.Items = (items ?? new T[0]).Cast<object>().ToArray();
            return existingCollection;
        }

        /// <summary>
        /// Replaces the existing collection and returns its items as parameter values.
        /// </summary>
        /// <typeparam name="T">The type of the items.</typeparam>
        /// <param name="existingCollection">The existing collection.</param>
        /// <param name="newCollection">The new collection.</param>
        /// <returns>The items of the new collection, or null.</returns>
        public static T[] SetParamValues<T>(ref ItemCollection existingCollection, ItemCollection newCollection)
        {
            CheckType<T>(existingCollection);
            CheckType<T>(newCollection);
            existingCollection = newCollection;
            if (newCollection != null)
                return newCollection.Items.Cast<T>().ToArray();
            return null;
        }
    }
}
