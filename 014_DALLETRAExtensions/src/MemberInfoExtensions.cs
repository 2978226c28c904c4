namespace DALLETRA.Extensions
{
    using System;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Provides reflection member extension methods.
    /// </summary>
    public static class MemberInfoExtensions
    {
        /// <summary>
        /// Determines if a constructor cannot be called safely, i.e. a parameter type is a pointer or is not visible outside its assembly.
        /// </summary>
        public static bool IsUnsafe(this ConstructorInfo constructor)
        {
            return constructor
                .GetParameters()
                .Select(p => p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType)
                .Any(t => t.IsPointer || !t.IsVisible);
        }

        /// <summary>
        /// Determines if the property has a public get accessor.
        /// </summary>
        public static bool HasPublicGetAccessor(this PropertyInfo property)
        {
            return property.GetGetMethod() != null;
        }

        /// <summary>
        /// Determines if the property has a public set accessor.
        /// </summary>
        public static bool HasPublicSetAccessor(this PropertyInfo property)
        {
            return property.GetSetMethod() != null;
        }

        /// <summary>
        /// Gets the custom attributes of type T applied to the type.
        /// </summary>
        /// <param name="inherit">If true the inheritance chain is searched as well.</param>
        public static T[] GetCustomAttributes<T>(this Type type, bool inherit)
            where T : Attribute
        {
            return (T[])Attribute.GetCustomAttributes(type, typeof(T), inherit);
        }
    }
}
