/*
 * Collects every type found in an object graph, including base types, by walking the objects
 * reachable through fields and enumerated items. Registration in ObjectTypeCache both records the
 * types and filters the objects, so repeated objects, nulls, primitives and excluded kinds are not
 * walked any further.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System;

namespace DALLETRA.Serialization
{
	internal sealed class ObjectGraphTypeAcquirer
	{
		const BindingFlags s_fieldFlags = BindingFlags.DeclaredOnly
			| BindingFlags.Instance | BindingFlags.Public
			| BindingFlags.NonPublic;

		/// <summary>
		/// Field lists for each type, kept across calls on the same instance.
		/// </summary>
		Dictionary<Type, FieldInfo[]> m_typeFields
			= new Dictionary<Type, FieldInfo[]>();

		public ObjectGraphTypeAcquirer()
		{
		}

		public Type[] GetGraphTypes(object graph)
		{
			return GetGraphTypes(graph, null);
		}

		public Type[] GetGraphTypes(object graph, Predicate<Type> typeInclusionPredicate)
		{
			var cache = new ObjectTypeCache
				{
					TypeInclusionPredicate = typeInclusionPredicate
				};

			RegisterObject(graph, cache);
			return cache.Types;
		}

		private void RegisterObject(object obj, ObjectTypeCache cache)
		{
			// Walks iteratively with an explicit stack instead of recursion.
			var pending = new Stack<object>();
			pending.Push(obj);

			while (pending.Count > 0)
			{
				var current = pending.Pop();
				var result = cache.Register(current);

				// Strings are excluded at registration, so their characters are never enumerated
				// as children.
				if (!result.Registered)
					continue;

				var children = new List<object>();

				foreach (var field in GetFields(result.Type))
					children.Add(field.GetValue(current));

				var enumerable = current as IEnumerable;

				if (enumerable != null)
				{
					var iter = enumerable.GetEnumerator();
					while (iter.MoveNext())
						children.Add(iter.Current);
				}

				// Children are pushed in reverse, so they are popped in field order followed by
				// item order.
				for (int i = children.Count - 1; i >= 0; i--)
					pending.Push(children[i]);
			}
		}

		private FieldInfo[] GetFields(Type type)
		{
			FieldInfo[] fields;
			if (!m_typeFields.TryGetValue(type, out fields))
			{
				var fieldList = new List<FieldInfo>();

				var iter = type;
				// Collects the declared fields at each level up to object, since DeclaredOnly
				// alone would miss inherited fields.
				while (iter != null)
				{
					fieldList.AddRange(iter.GetFields(s_fieldFlags));
					iter = iter.BaseType;
				}

				fields = fieldList.ToArray();
				m_typeFields[type] = fields;
			}

			return fields;
		}
	}
}
