/*
 * Records which objects have been seen and every type in their inheritance chains. Register
 * reports whether an object is new and whether its type passes both the fixed exclusions and the
 * optional TypeInclusionPredicate. Types returns a snapshot array.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System;

namespace DALLETRA.Serialization
{
	internal sealed class ObjectTypeCache
	{
		/// <summary>
		/// Anything assignable to these types is skipped; examples are a boxed enum value, or a
		/// Type object, which derives from MemberInfo.
		/// </summary>
		static List<Type> typesToIgnore = new List<Type>
			{
				typeof(string),
				typeof(MemberInfo),
				typeof(Enum),
				typeof(Pointer),
			};

		HashSet<object> uniqueObjects = new HashSet<object>();
		HashSet<Type> uniqueTypes = new HashSet<Type>();
		Dictionary<Type, bool> shouldRegisterTypes = new Dictionary<Type, bool>();

		public ObjectTypeCache()
		{
		}

		public void Clear()
		{
			uniqueObjects.Clear();
			uniqueTypes.Clear();
		}

		public RegistrationResult Register(object obj)
		{
			var result = default(RegistrationResult);

			if (obj == null) return result;

			var type = obj.GetType();
			result.Type = type;

			// A rejected type or an already present object leaves Registered false, so callers
			// stop walking there; objects are compared using their Equals.
			if (ShouldRegister(type, TypeInclusionPredicate) && uniqueObjects.Add(obj))
			{
				foreach (var t in GetTypeHierarchy(type))
					uniqueTypes.Add(t);

				result.Registered = true;
			}

			return result;
		}

		private static bool ShouldRegister(Type type, Predicate<Type> typeInclusionPredicate)
		{
			return ShouldRegisterBase(type)
			&& (typeInclusionPredicate == null
			|| typeInclusionPredicate(type));
		}

		private static bool ShouldRegisterBase(Type type)
		{
			return !type.IsPrimitive
			&& (!typesToIgnore.Any(t => t.IsAssignableFrom(type)));
		}

		public Predicate<Type> TypeInclusionPredicate
		{
			get;
			set;
		}

		public Type[] Types
		{
			get
			{
				return uniqueTypes.ToArray();
			}
		}

		static IEnumerable<Type> GetTypeHierarchy(Type type)
		{
			while (type != null)
			{
				yield return type;
				type = type.BaseType;
			}
		}
	}
}
