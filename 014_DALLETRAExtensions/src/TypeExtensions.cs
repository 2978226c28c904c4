namespace DALLETRA.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Provides several helpfull type extension methods.
    /// </summary>
    public static class TypeExtensions
    {
        /// <summary>
        /// Handle to the private GetDefault&lt;T&gt;, looked up by name; GetDefaultValue closes it
        /// over each requested type. The string must match that method's name, and the method must
        /// stay static and non-public, or this is null and GetDefaultValue throws.
        /// </summary>
        private static MethodInfo s_getDefaultMethod = typeof(TypeExtensions).GetMethod("GetDefault", BindingFlags.NonPublic | BindingFlags.Static);
        /// <summary>
        /// Matches a backtick followed by digits, the generic arity marker, e.g. "`1" in "List`1"
        /// or "`2" in "Dictionary`2".
        /// </summary>
        private static Regex s_typeTail = new Regex(@"`[0-9]+");
        static readonly string s_mi2NamespacePrefix = "DALLETRA";

        /// <summary>
        /// Determins if the supplied type derives ether directly or indirectly from a defined generic type definition.
        /// </summary>
        /// <param name="type">The type to inspect.</param>
        /// <param name="genericBaseTypeDef">The generic type definition to perform the comparison with.  Expects an unbound generic type definition to be supplied. The Type class object for the generic type definition can be obtained from the Type.GetGenericTypeDefinition method, or, in C#, any generic type can be converted to a generic type definition simply by omitting the type arguments</param>
        /// <returns></returns>
        public static bool IsOfGenericBaseTypeDefinition(this Type type, Type genericBaseTypeDef)
        {
            CheckTypeIsGenericTypeDefinition(genericBaseTypeDef, "genericBaseTypeDef");

            while (type != null)
            {
                if (type.IsGenericType)
                {
                    Type genericType = type.GetGenericTypeDefinition();
                    if (genericType == genericBaseTypeDef)
                        return true;
                }
                type = type.BaseType;
            }
            return false;
        }

        /// <summary>
        /// Gives the type argument of a generic base type definition. These may be open generic parameters. If multiple types of the base type are in the hierarchy, the first found is returned.
        /// </summary>
        /// <param name="type">The type to inspect.</param>
        /// <param name="genericBaseTypeDef">The generic type to investigate.</param>
        /// <returns>Open generic types, a closed generic type or an empty array if no generic base type was found in the hierarchy.</returns>
        public static Type[] GetBaseGenericArguments(this Type type, Type genericBaseTypeDef)
        {
            CheckTypeIsGenericTypeDefinition(genericBaseTypeDef, "genericBaseTypeDef");

            Type[] genericArgs = Type.EmptyTypes;

            while (type != null)
            {
                if (type.IsGenericType)
                {
                    Type genericType = type.GetGenericTypeDefinition();
                    if (genericType == genericBaseTypeDef)
                    {
                        genericArgs = type.GetGenericArguments();
                        break;
                    }
                }
                type = type.BaseType;
            }
            return genericArgs;
        }

        private static void CheckTypeIsGenericTypeDefinition(Type type, string argName = null)
        {
            if (!type.IsGenericTypeDefinition)
            {
                string text = "Must be a generic type definition";
                if (argName == null)
                {
                    throw new InvalidOperationException(text);
                }
                else
                {
                    throw new ArgumentException(text, argName);
                }
            }
        }

        private static void CheckTypeIsInterface(Type type, string argName)
        {
            if (!type.IsGenericTypeDefinition)
            {
                throw new ArgumentException("Must be an interface", argName);
            }
        }

        /// <summary>
        /// Gives the type argument of a generic interface definition that is implemented by the given type. The interface type may be open generic parameters. If multiple types of the interface are in the hierarchy, the only first found is returned.
        /// </summary>
        /// <param name="type">The type that implements the interface.</param>
        /// <param name="genericInterfaceTypeDef">The generic interface definition to investigate.</param>
        /// <returns>Open generic types, the closed generic type of the interface or empty if the interface is not implemented.</returns>
        public static Type[] GetInterfaceGenericArguments(this Type type, Type genericInterfaceTypeDef)
        {
            CheckTypeIsGenericTypeDefinition(genericInterfaceTypeDef, "genericInterfaceTypeDef");
            CheckTypeIsInterface(genericInterfaceTypeDef, "genericInterfaceTypeDef");

            List<Type> types = new List<Type>();
            while (type != null)
            {
                types.Add(type);
                type = type.BaseType;
            }
            // Ordered from the root-most type (object) down to the supplied type. GetInterfaces
            // also returns inherited interfaces, so the first match comes from the highest
            // ancestor that implements the interface. If a base implements IFoo<int> and a derived
            // type adds IFoo<string>, the base's arguments are the ones returned.
            types.Reverse();
            foreach (var t in types)
            {
                // Non-generic interfaces are filtered out first because GetGenericTypeDefinition
                // throws on them.
                var found = t.GetInterfaces().Where(i => i.IsGenericType).FirstOrDefault(
                    i => i.GetGenericTypeDefinition() == genericInterfaceTypeDef);
                if (found != null)
                {
                    return found.GetGenericArguments();
                }
            }
            return Type.EmptyTypes;
        }

        /// <summary>
        /// Determins if the supplied type implements a defined generic base interface.
        /// </summary>
        /// <param name="type">The type to inspect.</param>
        /// <param name="genericInterfaceTypeDef">The generic interface to perform the comparison with.  Expects an unbound generic type definition to be supplied. The Type class object for the generic type definition can be obtained from the Type.GetGenericTypeDefinition method, or, in C#, any generic type can be converted to a generic type definition simply by omitting the type arguments.</param>
        /// <returns>True if the type argument implements the generic type definition, False otherwise.</returns>
        public static bool ImplementsGenericInterface(this Type type, Type genericInterfaceTypeDef)
        {
            Type[] genericArguments;
            return ImplementsGenericInterface(type, genericInterfaceTypeDef, out genericArguments);
        }

        /// <summary>
        /// Determins if the supplied type implements a defined generic base interface and supplies any generic arguments.
        /// </summary>
        /// <param name="genericArguments">Any generic type arguments used by the type, empty if no generic interface is implemented.</param>
        /// <returns>True if the type argument implements the generic type definition, False otherwise.</returns>
        /// <seealso cref="GetInterfaceGenericArguments" />
        public static bool ImplementsGenericInterface(this Type type, Type genericInterfaceTypeDef, out Type[] genericArguments)
        {
            genericArguments = GetInterfaceGenericArguments(type, genericInterfaceTypeDef);
            var count = genericInterfaceTypeDef.GetGenericArguments().Length;
            // A non-implemented interface yields an empty array, so the result is false. Otherwise
            // the number of found arguments must equal the definition's arity.
            return count > 0 && genericArguments.Length == count;
        }

        /// <summary>
        /// Gets the default constructor for a Type, or null if none exists.
        /// </summary>
        public static ConstructorInfo GetDefaultConstructor(this Type type)
        {
            return type.GetConstructor(Type.EmptyTypes);
        }

        /// <summary>
        /// Determines if a given Type has a default constructor.
        /// </summary>
        /// <returns></returns>
        public static bool HasDefaultConstructor(this Type type)
        {
            return GetDefaultConstructor(type) != null;
        }

        #region PropertyInfo

        /// <summary>
        /// Gets all public instance defined properties that have both a public getter and a public setter. This function supports interfaces properly.
        /// </summary>
        public static PropertyInfo[] GetPropertyAccessors(this Type type)
        {
            Func<Type, IEnumerable<PropertyInfo>> findMembers = t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            var propertyInfos =
                GetMembers(type, findMembers)
                .Where(info => info.GetAccessors().Length == 2)
                .ToArray();
            return propertyInfos;
        }

        /// <summary>
        /// Gets all defined properties that have both a public getter and public setter. This function supports interfaces propery.
        /// </summary>
        /// <param name="declaredOnly">Only include public properties which are declared in the supplied type. If false, inherited public properties will be returned.</param>
        public static PropertyInfo[] GetPublicReadWritePropertyAccessors(this Type type, bool declaredOnly)
        {
            BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            if (declaredOnly)
            {
                flags |= BindingFlags.DeclaredOnly;
            }
            Func<Type, IEnumerable<PropertyInfo>> findMembers = t => t.GetProperties(flags);
            var propertyInfos =
                GetMembers(type, findMembers)
                .Where(info =>
                    {
                        var accessors = info.GetAccessors();
                        return
                            accessors.Length == 2 &&
                            accessors.All(i => i.IsPublic);
                    })
                .ToArray();
            return propertyInfos;
        }

        /// <summary>
        /// Gets all public properties defined as instance members. This function supports interfaces proper. Does not include indexed properties.
        /// </summary>
        public static PropertyInfo[] GetPublicInstanceProperties(this Type type)
        {
            Func<Type, IEnumerable<PropertyInfo>> findMembers =
                t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            var propertyInfos =
                GetMembers(type, findMembers)
                .ToArray();
            return propertyInfos;
        }

        #endregion

        #region Members

        /// <summary>
        /// Gets all members found in the given type by applying the getMembers Func. This function supports interfaces properly.
        /// </summary>
        static IEnumerable<T> GetMembers<T>(Type type, Func<Type, IEnumerable<T>> getMembers)
            where T : MemberInfo
        {
            // An interface's GetProperties/GetMethods/GetEvents/GetFields do not return members of
            // the interfaces it extends. Each one from GetInterfaces is therefore queried and
            // appended, with no de-duplication. A class needs only the single call.
            if (type.IsInterface)
            {
                var members = new List<T>();
                AddMembers<T>(type, getMembers, members);

                var interfaces = type.GetInterfaces();
                foreach (var implementedType in interfaces)
                {
                    AddMembers(implementedType, getMembers, members);
                }
                return members;
            }
            else
            {
                return getMembers(type);
            }
        }

        static void AddMembers<T>(Type type, Func<Type, IEnumerable<T>> getMembers, List<T> list)
            where T : MemberInfo
        {
            var members = getMembers(type);
            list.AddRange(members);
        }

        #endregion

        #region FieldInfo

        /// <summary>
        /// Gets all public instance fields that are both read and write-able. This function supports interfaces properly.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static FieldInfo[] GetReadWriteFields(this Type type)
        {
            var fields = GetReadableFields(type)
                .Where(info => !info.IsInitOnly);
            return fields.ToArray();
        }

        /// <summary>
        /// Gets all public instance fields that are readable. This function supports interfaces properly.
        /// </summary>
        public static FieldInfo[] GetReadableFields(this Type type)
        {
            Func<Type, IEnumerable<FieldInfo>> findMembers = t => t.GetFields(BindingFlags.Public | BindingFlags.Instance);
            var memberInfos = GetMembers(type, findMembers);
            return memberInfos.ToArray();
        }

        #endregion

        /// <summary>
        /// Returns an array of all the implemeneted interfaces of this type, excluding any interface implemented by base types.
        /// </summary>
        public static Type[] GetImplementedInterfaces(this Type type)
        {
            var baseType = type.BaseType;
            if (baseType == null)
            {
                return type.GetInterfaces();
            }
            else
            {
                // Except uses Type equality and also drops duplicates. An interface the base
                // already implements is removed even if this type re-declares it.
                return type.GetInterfaces().Except(baseType.GetInterfaces()).ToArray();
            }
        }

        #region Default type values

        /// <summary>
        /// Returns the default value of the specified type.
        /// </summary>
        public static object GetDefaultValue(this Type type)
        {
            // Invoked with a null target because GetDefault<T> is static. For example, int yields
            // a boxed 0 and any reference type or Nullable<T> yields null.
            MethodInfo method = s_getDefaultMethod.MakeGenericMethod(type);
            return method.Invoke(null, null);
        }

        /// <summary>
        /// Returns the string value of the default value for a particular.
        /// </summary>
        public static string GetDefaultValueAsString(this Type type)
        {
            var value = GetDefaultValue(type);
            if (value != null)
            {
                return value.ToString();
            }
            // A null default (reference types, Nullable<T>) gives an empty string. Value types
            // give their ToString, e.g. "0" or "False".
            return string.Empty;
        }

        static T GetDefault<T>()
        {
            return default(T);
        }

        #endregion

        #region GetUserFriendlyName

        /// <summary>
        /// Returns a more or less readible string of the type, such as "List&lt;Customer>" instead of "System.Collections.Generic.List`1[[XY.Customer, XY, ...".
        /// </summary>
        public static string GetUserFriendlyName(this Type type)
        {
            return GetUserFriendlyName(type, true);
        }

        /// <summary>
        /// Returns a more or less readible string of the type, such as "List&lt;Customer>" instead of "System.Collections.Generic.List`1[[XY.Customer, XY, ...
        /// </summary>
        /// <param name="includeGenericArguments">If true the actual generic argument types will be included, else only the formater argument string is included.</param>
        public static string GetUserFriendlyName(this Type type, bool includeGenericArguments)
        {
            return GetUserFriendlyName(type, false, includeGenericArguments);
        }

        /// <summary>
        /// Returns a more or less readible string of the type, such as "List&lt;Customer>" instead of "System.Collections.Generic.List`1[[XY.Customer, XY, ...
        /// </summary>
        /// <param name="includeNamespaces">If true the namespace part of the type is included in the output.</param>
        /// <param name="includeGenericArguments">If true the actual generic argument types will be included, else only the formater argument string is included.</param>
        public static string GetUserFriendlyName(this Type type, bool includeNamespaces, bool includeGenericArguments)
        {
            // Short names go through GetShortName, so nested types keep their declaring type, e.g.
            // "Outer+Inner".
            string name = includeNamespaces ? type.FullName : GetShortName(type);
            if (type.IsGenericType)
            {
                // The name is cut at the first backtick. For example, Dictionary<int,string>
                // becomes "Dictionary<Int32 , String>", or "Dictionary< , >" when
                // includeGenericArguments is false.
                int count = name.IndexOf('`');
                if (count >= 0)
                {
                    StringBuilder builder = new StringBuilder(name.Substring(0, count));
                    builder.Append("<");
                    var arguments = type.GetGenericArguments();
                    for (int i = 0, count2 = arguments.Length; i < count2; i++)
                    {
                        if (i > 0)
                        {
                            builder.Append(" , ");
                        }
                        if (includeGenericArguments)
                        {
                            builder.Append(GetUserFriendlyName(arguments[i], includeNamespaces, includeGenericArguments));
                        }
                    }
                    builder.Append(">");
                    // With FullName the text after the arity marker (the bracketed argument list)
                    // is appended after ">". With short names this tail is empty.
                    var tail = GetTail(name);
                    builder.Append(tail);
                    return builder.ToString();
                }
            }
            return name;
        }

        static string GetTail(string typeName)
        {
            // Look for `{digit} at the end, which should indicate a generic argument.
            var match = s_typeTail.Match(typeName);
            // An empty match value means the name holds no arity marker.
            if (match.Value == string.Empty)
            {
                return string.Empty;
            }
            // This should pick up everything after the argument count in preperation for the type arguments.
            int genTypesCharStart = match.Index + match.Length;
            return typeName.Substring(genTypesCharStart);
        }

        static string GetShortName(Type type)
        {
            string name = type.Name;
            if (type.IsNested)
            {
                // Concats the type name to the declaring type of the type, coz nested types are only named with the short type name.
                name = string.Format("{0}+{1}", GetShortName(type.DeclaringType), name);
            }
            return name;
        }

        #endregion

        /// <summary>
        /// Gets all types that implement the current type. This function supports interfaces properly.
        /// </summary>
        /// <exception cref="ReflectionTypeLoadException">If some of the assemblies in the current AppDomain fail to load assembly types, the ReflectionTypeLoadException will be thrown.</exception>
        public static IEnumerable<Type> GetImplementingTypes(this Type type)
        {
            return AppDomain
                .CurrentDomain
                .GetAssemblies()
                .SelectMany(a => GetAssemblyTypes(a))
                .Where(p =>
                    type.IsAssignableFrom(p) &&
                    (p.IsClass || p.IsValueType));
        }

        static IEnumerable<Type> GetAssemblyTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException)
            {
                // A type load failure drops every type of that assembly instead of failing the
                // whole search.
                return new Type[0];
            }
        }

        /// <summary>
        /// Gets all types that implement the current type, and have a public default constructor and are not abstract. This function supports interfaces properly.
        /// </summary>
        public static IEnumerable<Type> GetImplementingTypesWithDefaultConstructor(this Type type)
        {
            // Public here means a public top-level type; nested public types report IsPublic as
            // false.
            return GetImplementingTypesWithConstraints(type, p => p.IsPublic && !p.IsAbstract && p.HasDefaultConstructor());
        }

        /// <summary>
        /// Gets all types that implement the current type, and have a public default constructor, are not abstract and are serializable. This function supports interfaces properly.
        /// </summary>
        public static IEnumerable<Type> GetSerializableImplementingTypesWithDefaultConstructor(this Type type)
        {
            return GetImplementingTypesWithConstraints(type, p => p.IsPublic && !p.IsAbstract && p.HasDefaultConstructor() && p.IsSerializable);
        }

        /// <summary>
        /// Gets all types that match the given predicate that implement the current type. This function supports interfaces properly.
        /// </summary>
        public static IEnumerable<Type> GetImplementingTypesWithConstraints(this Type type, Func<Type, bool> predicate)
        {
            return GetImplementingTypes(type).Where(predicate);
        }

        /// <summary>
        /// Determines if a type is a static class.
        /// </summary>
        public static bool IsStaticClass(this Type type)
        {
            // Static classes have no instance constructors at all, not even private ones, which is
            // what distinguishes them here.
            return type.IsClass && type.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Length == 0;
        }

        #region Generic type definition inspection extensions

        /// <summary>
        /// This function will return true if the current type can resolve at compile time to the supplied type, for example the supplied genericTypeDef could be List&lt;T> and the target type could be List&lt;int>, simply List&lt;string> or even ICollection&lt;string>.
        /// </summary>
        /// <param name="genericTypeDef">The type to query its constraints based on the  target type.</param>
        /// <param name="targetType">The type to query the generic type against.  This must be a constructed generic type.</param>
        /// <returns>True if the type can be resolved as the target type, else false.</returns>
        public static bool GenericTypeDefinitionCanResolveToType(this Type genericTypeDef, Type targetType)
        {
            return genericTypeDef.GetGenericTypeDefinitionConstraints(targetType) != null;
        }

        /// <summary>
        /// Gets the generic type definition constraints all generic parameters of the genericTypeDef, based on the supplied target type. This function becomes confused when multiple generic arguments are the same in the targetType definition, ie: class InvalidCustomerIDError&lt;TId> : Error&lt;TId, TId> {} 
        /// </summary>
        /// <param name="genericTypeDef">The type to query its constraints based on the  target type.</param>
        /// <param name="targetType">The type to query the generic type against.  This must be a constructed generic type.</param>
        /// <returns>An array of TypePairs for each generic type parameter in the order that they are defined in the genericTypeDef method.</returns>
        public static TypePair[] GetGenericTypeDefinitionConstraints(this Type genericTypeDef, Type targetType)
        {
            // No argument name is passed, so a non-definition raises InvalidOperationException
            // rather than ArgumentException.
            CheckTypeIsGenericTypeDefinition(genericTypeDef);

            if (targetType.ContainsGenericParameters)
            {
                throw new ArgumentException("The supplied type must not contain generic parameters.", "targetType");
            }

            var genericParameters = genericTypeDef.GetGenericArguments();
            TypePair[] foundPairs = null;

            // Generic targets are matched through the interface list or through the base class
            // chain. A non-generic target only needs plain assignability.
            if (targetType.IsGenericType)
            {
                TypePair[] resultPairs;
                if (targetType.IsInterface)
                {
                    resultPairs = GetGenericInterfaceParameterConstraints(genericTypeDef, targetType);
                }
                else
                {
                    resultPairs = GetGenericBaseTypeParameterConstraints(genericTypeDef, targetType);
                }
                // Null means the target's definition was not found or a concrete argument
                // conflicted, and the method then returns null.
                if (resultPairs != null)
                {
                    foundPairs = CreateDefaultTypePairs(genericParameters);
                    // Every parameter of genericTypeDef gets a pair. Resolved ones are filled in
                    // by matching on parameter name, and any left over keep no ConstrainedType.
                    Consolidate(foundPairs, resultPairs);
                }
            }
            else if (targetType.IsAssignableFrom(genericTypeDef))
            {
                // Assignable non-generic target: no parameter is constrained.
                foundPairs = CreateDefaultTypePairs(genericParameters);
            }

            return foundPairs;
        }

        static TypePair[] CreateDefaultTypePairs(Type[] genericParams)
        {
            return genericParams
                .Select(a => new TypePair(a))
                .ToArray();
        }

        static void Consolidate(TypePair[] expectedPairs, TypePair[] foundPairs)
        {
            foreach (var fp in foundPairs)
            {
                var p = expectedPairs
                    .FirstOrDefault(j => j.GenericParameter.Name == fp.GenericParameter.Name);
                if (p != null)
                {
                    p.ConstrainedType = fp.ConstrainedType;
                }
            }
        }

        static TypePair[] GetGenericInterfaceParameterConstraints(Type genericTypeDef, Type genericInterfaceType)
        {
            var interfaceTypeDef = genericInterfaceType.GetGenericTypeDefinition();

            ConstraintResolutionResult result;
            if (interfaceTypeDef == genericTypeDef)
            {
                result = GetFoundTypePairs(genericInterfaceType, interfaceTypeDef);
                ReplaceGenericTypes(result);
            }
            else
            {
                result = null;
                var interfaces = genericTypeDef.GetInterfaces();
                foreach (var interfaceType in interfaces)
                {
                    if (interfaceType.IsGenericType &&
                        (interfaceType.GetGenericTypeDefinition() == interfaceTypeDef))
                    {
                        result = GetFoundTypePairs(genericInterfaceType, interfaceType);
                        ReplaceGenericTypes(result);
                        break;
                    }
                }
            }

            if (result != null && !result.CannotResolve)
            {
                return result.TypePairs.ToArray();
            }
            return null;
        }

        static TypePair[] GetGenericBaseTypeParameterConstraints(Type genericTypeDef, Type genericBaseType)
        {
            var genericBaseTypeDef = genericBaseType.GetGenericTypeDefinition();
            // Tracks the constructed base type, whose arguments are expressed in genericTypeDef's
            // parameters, so they can be paired with the target's fixed arguments.
            var baseTypeToFind = genericTypeDef;

            ConstraintResolutionResult result = null;
            while (genericTypeDef != null)
            {
                if (genericTypeDef == genericBaseTypeDef)
                {
                    result = GetFoundTypePairs(genericBaseType, baseTypeToFind);
                    ReplaceGenericTypes(result);
                    break;
                }
                else
                {
                    // The walk stops at the first non-generic base, so a generic ancestor above a
                    // non-generic one is never reached.
                    baseTypeToFind = baseTypeToFind.BaseType;
                    if (baseTypeToFind != null && baseTypeToFind.IsGenericType)
                    {
                        genericTypeDef = baseTypeToFind.GetGenericTypeDefinition();
                    }
                    else
                    {
                        genericTypeDef = null;
                    }
                }
            }

            if (result != null && !result.CannotResolve)
            {
                return result.TypePairs.ToArray();
            }
            return null;
        }

        static ConstraintResolutionResult GetFoundTypePairs(Type fixedArgsSourceType, Type parameterArgsSourceType)
        {
            var fixedArgs = fixedArgsSourceType.GetGenericArguments();
            var parameterArgs = parameterArgsSourceType.GetGenericArguments();
            var result = new ConstraintResolutionResult(fixedArgs.Length);
            for (int i = 0; i < fixedArgs.Length; i++)
            {
                // A concrete argument must equal the target's argument exactly. One mismatch marks
                // the whole resolution as unresolvable. Generic parameters and generic types
                // become pairs.
                if (!(parameterArgs[i].IsGenericType) &&
                    !(parameterArgs[i].IsGenericParameter))
                {
                    if (parameterArgs[i] != fixedArgs[i])
                    {
                        result.CannotResolve = true;
                        break;
                    }
                    continue;
                }

                result.TypePairs.Add(
                    new TypePair(parameterArgs[i])
                    {
                        ConstrainedType = fixedArgs[i]
                    });
            }
            return result;
        }

        static void ReplaceGenericTypes(ConstraintResolutionResult result)
        {
            if (result.CannotResolve)
            {
                return;
            }

            var pairs = result.TypePairs;
            for (int i = 0; i < pairs.Count; i++)
            {
                var pair = pairs[i];
                // A constrained type that is itself generic is replaced by the pairs resolved from
                // its own definition.
                if (pair.GenericParameter.IsGenericType && pair.ConstrainedType.IsGenericType)
                {
                    var found = pair.ConstrainedType.GetGenericTypeDefinition().GetGenericTypeDefinitionConstraints(pair.ConstrainedType);
                    pairs.RemoveAt(i);
                    pairs.InsertRange(i, found);
                    // Skips past the inserted pairs. E.g. 2 pairs inserted at i move i forward by
                    // 1, and the loop increment moves past the second.
                    i = i + found.Length - 1;
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets public constructors in a safe manner (ie: visible type arguments).
        /// </summary>
        public static ConstructorInfo[] GetSafePublicConstuctors(this Type type)
        {
            var info =
                type
                .GetConstructors()
                .Where(ci => !ci.IsUnsafe())
                .Select(ci => new { Info = ci, Parameters = ci.GetParameters() })
                .OrderBy(a => a.Parameters.Length)
                .ThenBy(a => string.Concat(a.Parameters.Select(p => p.ParameterType.FullName)))
                .Select(a => a.Info)
                .ToArray();
            return info;
        }

        /// <summary>
        /// Gets the first public constructor that uses only safe parameter types (ie: visible to the caller).
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static ConstructorInfo GetFirstSafePublicConstuctor(this Type type)
        {
            return type.GetSafePublicConstuctors().FirstOrDefault();
        }

        /// <summary>
        /// Determines if a type can accept null as its value.
        /// </summary>
        public static bool IsNullable(this Type type)
        {
            return
                !type.IsValueType ||
                type.IsOfGenericBaseTypeDefinition(typeof(Nullable<>));
        }

        /// <summary>
        /// Determines if the type is an DALLETRA-Framework type (including extensions).
        /// </summary>
        /// <param name="type">The type to inspect.</param>
        /// <returns>True if the type was created by any library in the DALLETRA-Framework.</returns>
        public static bool IsMI2Type(this Type type)
        {
            // Both the namespace prefix and the assembly check must hold.
            return type.FullName.StartsWith(s_mi2NamespacePrefix) && type.Assembly.IsMI2Assembly();
        }

        /// <summary>
        /// Gets the base types of the target type.
        /// </summary>
        public static IEnumerable<Type> GetBaseTypes(this Type type)
        {
            while (type != null)
            {
                yield return type;
                type = type.BaseType;
            }
        }

        /// <summary>
        /// Determines if a type was created by any library published by Microsoft.
        /// </summary>
        public static bool IsMicrosoftType(this Type type)
        {
            var assembly = type.Assembly;
            return assembly.IsMicrosoftAssembly();
        }

        /// <summary>
        /// Determins if the supplied type implements a defined generic base interface with one generic argument and supplies any generic argument.
        /// </summary>
        /// <param name="type">The type to inspect.</param>
        /// <param name="genericInterfaceType">The generic interface to perform the comparison with.  Expects an unbound generic type definition to be supplied. The Type class object for the generic type definition can be obtained from the Type.GetGenericTypeDefinition method, or, in C#, any generic type can be converted to a generic type definition simply by omitting the type arguments.</param>
        /// <param name="genericArgumentType">The generic argument of the interface, or null if the interface was not implemented.</param>
        /// <returns>True if the type argument implements the generic type definition, False otherwise.</returns>
        public static bool ImplementsSingleGenArgInterface(this Type type, Type genericInterfaceType, out Type genericArgumentType)
        {
            Type[] genericArguments;
            bool found = type.ImplementsGenericInterface(genericInterfaceType, out genericArguments);
            // Only the first argument is handed back, even if the interface has more than one.
            genericArgumentType = found ? genericArguments[0] : null;
            return found;
        }

        /// <summary>
        /// Gets all extension methods defined in the AppDomain extending the given type.
        /// </summary>
        /// <param name="type">The type to match the first parameter of extension methods.</param>
        public static MethodInfo[] GetExtensionMethods(this Type type)
        {
            List<MethodInfo> methodInfos = new List<MethodInfo>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // GetTypes is not guarded here, so a ReflectionTypeLoadException from any loaded
                // assembly propagates. Static classes compile as sealed, hence the sealed,
                // non-generic, top-level filter.
                var types =
                    assembly
                    .GetTypes()
                    .Where(t => t.IsSealed && !t.IsGenericType && !t.IsNested);
                var methods = types
                    .SelectMany(t => t
                        .GetMethods(BindingFlags.Static | BindingFlags.Public)
                        .Where(m =>
                            m.IsDefined(typeof(System.Runtime.CompilerServices.ExtensionAttribute), false) &&
                            m.GetParameters()[0].ParameterType == type));
                methodInfos.AddRange(methods);
            }
            return methodInfos.ToArray();
        }

        /// <summary>
        /// Gets public methods in a way that also covers implemented interfaces properly.
        /// </summary>
        public static MethodInfo[] GetPublicMethods(this Type type)
        {
            Func<Type, IEnumerable<MethodInfo>> findMembers = t => t.GetMethods();
            var memberInfos = GetMembers(type, findMembers);
            return memberInfos.ToArray();
        }

        /// <summary>
        /// Gets public properties implemented on the given type and properly handles the type being an interface.
        /// </summary>
        public static PropertyInfo[] GetPublicProperties(this Type type)
        {
            Func<Type, IEnumerable<PropertyInfo>> findMembers = t => t.GetProperties();
            var memberInfos = GetMembers(type, findMembers);
            return memberInfos.ToArray();
        }

        /// <summary>
        /// Gets public events implemented on the given type and properly handles the type being an interface.
        /// </summary>
        public static EventInfo[] GetPublicEvents(this Type type)
        {
            Func<Type, IEnumerable<EventInfo>> findMembers = t => t.GetEvents();
            var memberInfos = GetMembers(type, findMembers);
            return memberInfos.ToArray();
        }

        /// <summary>
        /// Gets all event accessors that are public.
        /// </summary>
        public static MethodInfo[] GetPublicEventAccessors(this Type type)
        {
            var methods = type.GetPublicEvents().SelectMany(e => new MethodInfo[] { e.GetAddMethod(), e.GetRemoveMethod() }).Where<MethodInfo>(m => m.IsPublic);
            return methods.ToArray();
        }
    }
}
