/*
 * Encodes the state of an object graph as text bytes by walking it depth first and appending one
 * token per value. Null, strings, pointers and primitives are written inline. Other objects are
 * written as their chosen properties, then their chosen fields, each in a fixed name order, and
 * then their enumerated items. An object met again in the same call becomes a back-reference to
 * its visit index, which also ends cycles. Member lists and attribute lookups are cached for the
 * encoder's lifetime, while the reference table is reset on every GetEncoding. Items of
 * collections judged unordered are sorted by their encodings, so enumeration order does not change
 * the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using DALLETRA.Extensions;

namespace DALLETRA.Serialization
{
    internal sealed class ObjectGraphStateEncoder
    {
        /// <summary>
        /// The reference table and counter are reset so that visit indices start at 0 for each
        /// graph. The root has no member, so IsOrderedEnumerable gives false and a root collection
        /// is always treated as unordered.
        /// </summary>
        public byte[] GetEncoding(object graph, Encoding encoding)
        {
            m_uniqueObjects.Clear();
            m_nextUniqueObjectIndex = 0;

            var sb = new StringBuilder();
            BuildEncoding(graph, sb, SortEnumerableMembers(graph, null));

            return encoding.GetBytes(sb.ToString());
        }

        /// <summary>
        /// Tokens are joined with no separator. For example, a string "ab" becomes "Sab", and an
        /// int 5 becomes "Int325" because the type's Name is put in front of the value.
        /// </summary>
        private void BuildEncoding(object obj, StringBuilder sb, bool sortEnumerableMembers)
        {
            // Type and Assembly instances are swapped for their name strings before anything else,
            // so they take the string branch. A Type whose AssemblyQualifiedName is null ends up
            // as the null token.
            obj = ModifyIfTypeOrAssembly(obj);
            if (obj == null)
            {
                sb.Append(s_null);
                return;
            }
            else if (obj is string)
            {
                sb.Append(string.Format("S{0}", obj));
                return;
            }
            else if (obj is System.Reflection.Pointer)
            {
                sb.Append(s_pointer);
                return;
            }

            var type = obj.GetType();
            // IntPtr is primitive but fails the inner test and is not sent to the non-primitive
            // branch, so it adds no text at all.
            if (type.IsPrimitive)
            {
                if (type != s_intPtrType)
                {
                    sb.Append(string.Format("{0}{1}", type.Name, obj));
                    return;
                }
            }
            else
            {
                // The lookup uses each object's Equals and GetHashCode, so boxed value types are
                // tracked too. Two equal boxed DateTime values give a full encoding the first time
                // and a back-reference token the second time. The index is stored before
                // recursing, so a cycle back to an ancestor resolves to the ancestor's index.
                int existing;
                if (m_uniqueObjects.TryGetValue(obj, out existing))
                {
                    sb.Append(string.Format(s_duplicateReference, existing));
                    return;
                }
                else
                {
                    m_uniqueObjects[obj] = m_nextUniqueObjectIndex++;
                }

                BuildNonPrimitiveEncoding(obj, sb, sortEnumerableMembers, type);
            }
        }

        private object ModifyIfTypeOrAssembly(object obj)
        {
            var type = obj as Type;
            if (type != null)
                return type.AssemblyQualifiedName;
            
            var assembly = obj as Assembly;
            if (assembly != null)
                return assembly.FullName;
            return obj;
        }

        /// <summary>
        /// Each member value gets its own sort decision from that member's attributes, so marking
        /// one collection member as ordered does not affect the others.
        /// </summary>
        private void BuildNonPrimitiveEncoding(object obj, StringBuilder sb, bool sortEnumerableMembers, Type type)
        {
            var propertyAccessors = GetOrderedPropertyAccessors(type);
            for (int i = 0; i < propertyAccessors.Length; i++)
            {
                object value = null;
                try
                {
                    value = propertyAccessors[i].GetValue(obj, null);
                }
                catch
                {
                    continue;
                }
                BuildEncoding(value, sb, SortEnumerableMembers(value, propertyAccessors[i]));
            }

            var fields = GetOrderedFields(type);
            for (int i = 0; i < fields.Length; i++)
            {
                // Field reads have no try/catch, so an exception here leaves GetEncoding.
                var fieldValue = fields[i].GetValue(obj);
                BuildEncoding(fieldValue, sb, SortEnumerableMembers(fieldValue, fields[i]));
            }

            var enumerable = obj as System.Collections.IEnumerable;
            if (enumerable != null)
            {
                // Each item is encoded into its own builder, and the strings are then sorted with
                // the default string comparer and joined. For example, a set holding "b" and "a"
                // gives "Sa" and "Sb", so the result is "SaSb" whatever the enumeration order.
                if (sortEnumerableMembers)
                {
                    var items = enumerable.Cast<object>().ToArray();
                    var numItems = items.Length;
                    var itemEncodings = new StringBuilder[numItems];
                    for (var i = 0; i < numItems; i++)
                    {
                        var itemSB = new StringBuilder();
                        BuildEncoding(items[i], itemSB, true);
                        itemEncodings[i] = itemSB;
                    }
                    sb.Append(string.Join(null, itemEncodings.Select(b => b.ToString()).OrderBy(s => s).ToArray()));
                }
                else
                {
                    var enumerator = enumerable.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        // Items are always passed true, so a collection nested inside any
                        // collection has its own items sorted.
                        BuildEncoding(enumerator.Current, sb, true);
                    }
                }
            }
        }

        /// <summary>
        /// True for any enumerable except one held by a member marked as an ordered enumerable that
        /// is not a dictionary or set.
        /// </summary>
        private bool SortEnumerableMembers(object obj, MemberInfo mi)
        {
            return GetOrderingSemantic(obj, mi) == OrderingSemantic.Unordered;
        }
        
        /// <summary>
        /// Sorting by declaring type's full name and then by member name makes the order
        /// independent of reflection order. For example, every property declared in A.Base comes
        /// before any declared in A.Derived. Indexers are dropped because they cannot be read
        /// without arguments.
        /// </summary>
        private PropertyInfo[] GetOrderedPropertyAccessors(Type type)
        {
            PropertyInfo[] propertyAccessors;
            if (!m_typeProperties.TryGetValue(type, out propertyAccessors))
            {
                propertyAccessors = GetPublicReadableProperties(type)
                .Concat(GetNonPublicReadableProperties(type))
                .Where(i => i.GetIndexParameters().Length == 0)
                .OrderBy(i => i.DeclaringType.FullName)
                .ThenBy(i => i.Name)
                .ToArray();
                m_typeProperties[type] = propertyAccessors;
            }
            return propertyAccessors;
        }

        /// <summary>
        /// Public instance properties, including inherited ones, count when they have a public
        /// getter, are not excluded by the monitor, and carry no attribute or one with Include set.
        /// The attribute lookup searches inherited declarations.
        /// </summary>
        private IEnumerable<PropertyInfo> GetPublicReadableProperties(Type type)
        {
            var publicProps = type.GetProperties(s_publicMemberFlags)
            .Where(i =>
            {
                var result = i.HasPublicGetAccessor();
                if (result)
                {
                    var attr = (StateSignatureAttribute)Attribute.GetCustomAttribute(i, typeof(StateSignatureAttribute), true);
                    result = !m_monitor.IsExcluded(i)
                    && (attr == null || attr.Include);
                }
                return result;
            });
            return publicProps;
        }

        /// <summary>
        /// Non-public properties are opt-in: only those with an Include attribute declared directly
        /// on them are kept. The BaseType walk with DeclaredOnly is needed to reach private members
        /// of base classes, and each level yields only its own members, so none is listed twice.
        /// </summary>
        private IEnumerable<PropertyInfo> GetNonPublicReadableProperties(Type type)
        {
            var props = new List<PropertyInfo>();
            while (type != null)
            {
                var nonPublicAttrProps = type.GetProperties(s_privateMemberFlags)
                .Where(i =>
                {
                    var attr = (StateSignatureAttribute)Attribute.GetCustomAttribute(i, typeof(StateSignatureAttribute), false);
                    return i.CanRead && attr != null && attr.Include;
                });
                props.AddRange(nonPublicAttrProps);
                type = type.BaseType;
            }
            return props;
        }

        private FieldInfo[] GetOrderedFields(Type type)
        {
            FieldInfo[] fields;
            if (!m_typeFields.TryGetValue(type, out fields))
            {
                fields = GetPublicFields(type)
                .Concat(GetNonPublicFields(type))
                .OrderBy(f => f.DeclaringType.FullName)
                .ThenBy(f => f.Name)
                .ToArray();
                m_typeFields[type] = fields;
            }
            return fields;
        }
        
        private IEnumerable<FieldInfo> GetPublicFields(Type type)
        {
            var publicFields = type.GetFields(s_publicMemberFlags)
            .Where(i =>
            {
                var attr = (StateSignatureAttribute)Attribute.GetCustomAttribute(i, typeof(StateSignatureAttribute), true);
                return !m_monitor.IsExcluded(i)
                && (attr == null || attr.Include);
            });
            return publicFields;
        }

        /// <summary>
        /// The same opt-in walk up the hierarchy as for properties, applied to fields.
        /// </summary>
        private IEnumerable<FieldInfo> GetNonPublicFields(Type type)
        {
            var fields = new List<FieldInfo>();
            while (type != null)
            {
                var nonPublicAttrFields = type.GetFields(s_privateMemberFlags)
                .Where(i =>
                {
                    var attr = (StateSignatureAttribute)Attribute.GetCustomAttribute(i, typeof(StateSignatureAttribute), false);
                    return attr != null && attr.Include;
                });
                fields.AddRange(nonPublicAttrFields);
                type = type.BaseType;
            }
            return fields;
        }

        /// <summary>
        /// Dictionaries and sets count as unordered even on a member marked as ordered. For
        /// example, a List&lt;int&gt; member marked OrderedEnumerable is Ordered, while a
        /// HashSet&lt;int&gt; with the same mark is Unordered. Non-enumerables are NotApplicable.
        /// </summary>
        public OrderingSemantic GetOrderingSemantic(object value, MemberInfo memberInfo)
        {
            if (value is System.Collections.IEnumerable)
            {
                var valueType = value.GetType();
                if (IsDictionaryOrSet(valueType)
                || !IsOrderedEnumerable(memberInfo))
                {
                    return OrderingSemantic.Unordered;
                }
                else
                {
                    return OrderingSemantic.Ordered;
                }
            }
            else
            {
                return OrderingSemantic.NotApplicable;
            }
        }

        private bool IsDictionaryOrSet(Type type)
        {
            bool result;
            if (!m_typeImplementations.TryGetValue(type, out result))
            {
                result = type.ImplementsGenericInterface(s_dictionaryType)
                || type.ImplementsGenericInterface(s_setType);
                m_typeImplementations[type] = result;
            }
            return result;
        }

        /// <summary>
        /// A null member, as for the root and collection items, is never ordered. The result per
        /// member is cached, and the attribute search includes inherited declarations.
        /// </summary>
        private bool IsOrderedEnumerable(MemberInfo info)
        {
            bool result;
            if (info == null)
            {
                result = false;
            }
            else
            {
                if (!m_orderedMembers.TryGetValue(info, out result))
                {
                    result = info.GetCustomAttributes<StateSignatureAttribute>(true).Any(a => a.OrderedEnumerable);
                    m_orderedMembers[info] = result;
                }
            }
            return result;
        }

        /// <summary>
        /// Reset per GetEncoding call. The dictionaries below are caches kept across calls.
        /// </summary>
        private Dictionary<object, int> m_uniqueObjects = new Dictionary<object, int>();
        private Dictionary<Type, PropertyInfo[]> m_typeProperties = new Dictionary<Type, PropertyInfo[]>();
        private ExcludedMembersMonitor m_monitor = new ExcludedMembersMonitor();
        private Dictionary<Type, FieldInfo[]> m_typeFields = new Dictionary<Type, FieldInfo[]>();
        private Dictionary<Type, bool> m_typeImplementations = new Dictionary<Type, bool>();
        private Dictionary<MemberInfo, bool> m_orderedMembers = new Dictionary<MemberInfo, bool>();
        
        private static string s_null = "!NULL!";
        private static string s_duplicateReference = "!DUP{0}!";
        private static string s_pointer = "!PTR!";

        private static readonly Type s_dictionaryType = typeof(IDictionary<,>);
        private static readonly Type s_setType = typeof(ISet<>);
        private static readonly Type s_intPtrType = typeof(IntPtr);
        private static readonly BindingFlags s_publicMemberFlags = BindingFlags.Public | BindingFlags.Instance;
        /// <summary>
        /// DeclaredOnly limits each step of the base-type walks to the members declared at that
        /// level.
        /// </summary>
        private static readonly BindingFlags s_privateMemberFlags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private int m_nextUniqueObjectIndex;
    }
}
