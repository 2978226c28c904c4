using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using DALLETRA.Extensions;

namespace DALLETRA.Common
{
    /// <summary>
    /// Provides a serialisable, strongly typed method of accessing get/set methods for a property given a property name.
    /// </summary>
    /// <typeparam name="T">The instance type that the property/properties are defined on.</typeparam>
    /// <typeparam name="P">The property type.</typeparam>    
    [Serializable]
    public sealed class PropertyAccessor<T, P>
    {
        /// <summary>
        /// A delegate wrapping a getter.
        /// </summary>
        [NonSerialized]
        public Func<T, P> GetFunc;

        /// <summary>
        /// A delegate wrapping a setter.
        /// </summary>
        [NonSerialized]
        public Action<T, P> SetAction;

        /// <summary>
        /// The property name being used to reflect the property.
        /// </summary>
        private String m_propertyName;

        /// <summary>
        /// Creates an instance of an property accessor.
        /// </summary>
        /// <param name="propertyName">The property name to reflect.</param>
        /// <exception cref="System.InvalidOperationException">Thrown when a property name could not be matched by reflection.</exception>
        /// <exception cref="System.InvalidOperationException">Thrown when a reflected property's property type does not match the given P type.</exception>
        public PropertyAccessor(String propertyName)
        {
            PropertyName = propertyName;
            // Fails at construction if the property is missing or its type differs, so a built
            // accessor always names a valid property.
            CreateDelegates();
        }

        /// <summary>
        /// Recreates delegate wrappers on type activation.
        /// </summary>
        /// <param name="context">The streaming context.</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Delegates are not serialised, so they are rebuilt from the saved name; this throws
            // if the type has changed since.
            CreateDelegates();
        }

        /// <summary>
        /// Creates the delegates based on the named property.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Thrown when a property name could not be matched by reflection.</exception>
        /// <exception cref="System.InvalidOperationException">Thrown when a reflected property's property type does not match the given P type.</exception>        
        private void CreateDelegates()
        {
            String propertyName = PropertyName;

            // Reflect           
            PropertyInfo property = typeof(T)
                .GetPublicInstanceProperties()
                .FirstOrDefault(p => p.Name == propertyName);

            // Validate
            if (property == null)
            {
                throw new InvalidOperationException(String.Format("A public instance property with the name {0} could not be found on type {1}.", propertyName, typeof(T).FullName));
            }

            // The type must match exactly; a derived or assignable type is rejected so the
            // compiled lambdas stay exact.
            if (property.PropertyType != typeof(P))
            {
                throw new InvalidOperationException(String.Format("The named property's type is {0} but it is required to be {1}.", property.PropertyType, typeof(P).FullName));
            }

            // Create delegates
            GetFunc = CreateGetFunc(property);
            // Either delegate may be null when the property lacks a public accessor; CanRead and
            // CanWrite report this.
            SetAction = CreateSetAction(property);
        }

        /// <summary>
        /// Gets a value indicating if a property accessor has a getter that can get a value.
        /// </summary>
        public bool CanRead
        {
            get { return GetFunc != null; }
        }

        /// <summary>
        /// Gets a value indicating if a property accessor has a setter that can set a value.
        /// </summary>
        public bool CanWrite
        {
            get { return SetAction != null; }
        }

        /// <summary>
        /// Gets the property name.
        /// </summary>
        public String PropertyName
        {
            get { return m_propertyName; }
            private set { m_propertyName = value; }
        }

        /// <summary>
        /// Creates a set action using an expression function.
        /// </summary>
        /// <param name="info">The property into to reflect.</param>
        /// <returns>A set action that calls the property's set method.</returns>
        private static Action<T, P> CreateSetAction(PropertyInfo info)
        {
            // GetSetMethod without arguments returns only a public setter, so a private setter
            // counts as not writable.
            MethodInfo setMethod = info.GetSetMethod();
            if (setMethod == null)
            {
                return null;
            }

            ParameterExpression instance = Expression.Parameter(typeof(T), "instance");
            ParameterExpression value = Expression.Parameter(typeof(P), "value");
            MethodCallExpression call = Expression.Call(instance, setMethod, value);
            // Compiled once here so each later call avoids reflection.
            return Expression.Lambda<Action<T, P>>(call, instance, value).Compile();
        }                

        /// <summary>
        /// Creates a get function using an expression function.
        /// </summary>
        /// <param name="info">The property into to reflect.</param>
        /// <returns>A get function that calls the property's get method.</returns>
        private static Func<T, P> CreateGetFunc(PropertyInfo info)
        {
            // Only a public getter counts, so a property with a private getter gives CanRead
            // false.
            MethodInfo getMethod = info.GetGetMethod();
            if (getMethod == null)
            {
                return null;
            }

            ParameterExpression instance = Expression.Parameter(typeof(T), "instance");
            MethodCallExpression call = Expression.Call(instance, getMethod);
            return Expression.Lambda<Func<T, P>>(call, instance).Compile();
        }
    }
}
