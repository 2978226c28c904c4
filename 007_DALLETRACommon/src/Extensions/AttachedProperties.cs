/*
 * Attaches named, typed values to any object without changing its type. Values are kept in one
 * ConditionalWeakTable per value type T, mapping each object by reference to a name-to-value
 * dictionary, so entries disappear once the object is collected. A second weak table records which
 * name and type pairs were set on each object, so GetProperties can enumerate them as
 * AttachedProperty objects. The same name used with different T values gives separate, independent
 * values. The registry of tables is locked on every access, and each per-object dictionary or set
 * is locked when read or written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace DALLETRA.Common.Extensions
{
    public static class AttachedProperties
    {
        /// <summary>
        /// Keyed by T. Values are typed ConditionalWeakTable&lt;object, Dictionary&lt;string,
        /// T&gt;&gt; instances held as object because T varies, and they are cast back on read.
        /// </summary>
        private readonly static Dictionary<Type, object> s_weakTables = new Dictionary<Type, object>();
        /// <summary>
        /// ClearValue removes an entry by building a new creator with the same name and T, so
        /// matching depends on the creators' equality.
        /// </summary>
        private readonly static ConditionalWeakTable<object, HashSet<AttachedPropertyCreator>> s_registeredProperties =
            new ConditionalWeakTable<object, HashSet<AttachedPropertyCreator>>();
        /// <summary>
        /// A shared empty array returned for objects with nothing attached.
        /// </summary>
        private readonly static AttachedProperty[] s_noAttachedProperties = new AttachedProperty[0];

        /// <summary>
        /// Overwrites any earlier value with the same name and T, then records the pair for
        /// GetProperties. A null obj makes the weak table throw.
        /// </summary>
        public static void SetValue<T>(this object obj, string name, T value)
        {
            var weakTable = GetOrCreateWeakTable<T>();
            var dictionary = weakTable.GetOrCreateValue(obj);
            lock (dictionary)
            {
                dictionary[name] = value;
            }
            var set = s_registeredProperties.GetOrCreateValue(obj);
            lock (set)
            {
                set.Add(new AttachedPropertyCreator<T>(name));
            }
        }

        /// <summary>
        /// Creates the table on first use inside the lock, so concurrent first calls for the same T
        /// end up sharing one table.
        /// </summary>
        private static ConditionalWeakTable<object, Dictionary<string, T>> GetOrCreateWeakTable<T>()
        {
            object weakTable;
            var typeOfT = typeof(T);
            lock (s_weakTables)
            {
                if (!s_weakTables.TryGetValue(typeOfT, out weakTable))
                {
                    var conditionalWeakTable = new ConditionalWeakTable<object, Dictionary<string, T>>();
                    s_weakTables[typeOfT] = conditionalWeakTable;
                    return conditionalWeakTable;
                }
            }
            return (ConditionalWeakTable<object, Dictionary<string, T>>)weakTable;
        }

        /// <summary>
        /// The read methods use GetWeakTable rather than GetOrCreateWeakTable, so a lookup for a
        /// never-set T allocates nothing.
        /// </summary>
        public static bool HasValue<T>(this object obj, string name)
        {
            var weakTable = GetWeakTable<T>();
            if (weakTable == null)
            {
                return false;
            }
            Dictionary<string, T> dictionary;
            if (!weakTable.TryGetValue(obj, out dictionary))
            {
                return false;
            }
            lock (dictionary)
            {
                return dictionary.ContainsKey(name);
            }
        }

        /// <summary>
        /// A missing value and a stored default(T) give the same result; TryGetValue tells them
        /// apart.
        /// </summary>
        public static T GetValue<T>(this object obj, string name)
        {
            var weakTable = GetWeakTable<T>();
            if (weakTable == null)
            {
                return default(T);
            }
            Dictionary<string, T> dictionary;
            if (!weakTable.TryGetValue(obj, out dictionary))
            {
                return default(T);
            }
            T value;
            lock (dictionary)
            {
                return dictionary.TryGetValue(name, out value) ? value : default(T);
            }
        }

        public static bool TryGetValue<T>(this object obj, string name, out T value)
        {
            var weakTable = GetWeakTable<T>();
            if (weakTable == null)
            {
                return NoValue(out value);
            }
            Dictionary<string, T> dictionary;
            if (!weakTable.TryGetValue(obj, out dictionary))
            {
                return NoValue(out value);
            }
            lock (dictionary)
            {
                return dictionary.TryGetValue(name, out value);
            }
        }

        private static bool NoValue<T>(out T value)
        {
            value = default(T);
            return false;
        }

        /// <summary>
        /// Removes the value and its registration. The object's dictionary itself stays, even when
        /// empty.
        /// </summary>
        public static void ClearValue<T>(this object obj, string name)
        {
            var weakTable = GetWeakTable<T>();
            if (weakTable == null)
            {
                return;
            }
            Dictionary<string, T> dictionary;
            if (!weakTable.TryGetValue(obj, out dictionary))
            {
                return;
            }
            lock (dictionary)
            {
                dictionary.Remove(name);
            }
            HashSet<AttachedPropertyCreator> hashSet;
            if (s_registeredProperties.TryGetValue(obj, out hashSet))
            {
                lock (hashSet)
                {
                    hashSet.Remove(new AttachedPropertyCreator<T>(name));
                }
            }
        }

        private static ConditionalWeakTable<object, Dictionary<string, T>> GetWeakTable<T>()
        {
            object weakTable;
            lock (s_weakTables)
            {
                return s_weakTables.TryGetValue(typeof(T), out weakTable) ?
                    (ConditionalWeakTable<object, Dictionary<string, T>>)weakTable :
                    null;
            }
        }

        /// <summary>
        /// Builds fresh AttachedProperty objects on each call, as a snapshot taken under the set's
        /// lock.
        /// </summary>
        public static AttachedProperty[] GetProperties(this object obj)
        {
            HashSet<AttachedPropertyCreator> hashSet;
            if (!s_registeredProperties.TryGetValue(obj, out hashSet))
            {
                return s_noAttachedProperties;
            }
            lock (hashSet)
            {
                return hashSet.Select(t => t.Create(obj)).ToArray();
            }
        }

        public static bool HasAttachedProperties(this object obj)
        {
            HashSet<AttachedPropertyCreator> hashSet;
            if (!s_registeredProperties.TryGetValue(obj, out hashSet))
            {
                return false;
            }
            lock (hashSet)
            {
                return hashSet.Any();
            }
        }
    }
}
