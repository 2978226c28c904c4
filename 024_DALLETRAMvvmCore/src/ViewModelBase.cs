using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.ComponentModel;
using System.Threading;
using DALLETRA.Common;

namespace DALLETRA.MvvmCore
{
    /// <summary>
    /// Base for bound screen objects: raises PropertyChanged through Synchronise and only when a
    /// set value differs from the stored one.
    /// </summary>
    public abstract class ViewModelBase : Discardable, INotifyPropertyChanged
    {
        #region Constructor

        /// <summary>
        /// Initialises a new instance of ViewModelBase
        /// </summary>
        protected ViewModelBase()
        {
        }

        #endregion // Constructor

        #region Synchronise Function

        /// <summary>
        /// Synchronises the specified action.
        /// </summary>
        /// <param name="action">The action.</param>
        protected virtual void Synchronise(Action action)
        {
            UiSynchroniser.Synchronise(action);
        }

        #endregion Synchronise Function

        #region PropertyChanged Event Handler

        private PropertyChangedEventHandler m_propertyChanged;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler currentHandler = this.m_propertyChanged;
                PropertyChangedEventHandler oldHandler;

                // Lock-free add: delegates are immutable, so build the combined list and swap it
                // in only if the field still holds what was read; otherwise retry with the newer
                // value.
                do
                {
                    oldHandler = currentHandler;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Combine(oldHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref this.m_propertyChanged, newHandler, oldHandler);
                }
                while (currentHandler != oldHandler);
            }
            remove
            {
                PropertyChangedEventHandler currentHandler = this.m_propertyChanged;
                PropertyChangedEventHandler oldHandler;

                // Same retry loop as add, so a concurrent add or remove is never lost.
                do
                {
                    oldHandler = currentHandler;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Remove(oldHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref this.m_propertyChanged, newHandler, oldHandler);
                }
                while (currentHandler != oldHandler);
            }
        }

        /// <summary>
        /// Notify that the value for property has changed
        /// </summary>
        /// <typeparam name="T">Type of property</typeparam>
        /// <param name="property">Expression used to access property</param>
        protected virtual void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            string propertyName = GetPropertyName(property);
            this.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Notify that the value for property has changed
        /// </summary>
        /// <param name="propertyName">The propert name.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copy to a local so a remove on another thread cannot null the field between the
            // check and the call.
            PropertyChangedEventHandler handler = this.m_propertyChanged;

            if (handler != null)
            {
                // Thread choice is left to Synchronise, which subclasses may override.
                this.Synchronise
                (
                    () => handler(this, new PropertyChangedEventArgs(propertyName))
                );
            }
        }

        #endregion // PropertyChanged Event Handler

        // Gets the name of a property
        public static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            // Throws InvalidCastException unless the body is a member access, e.g. () => a + b, or
            // an int property read as Func<object>, which wraps it in a conversion.
            MemberExpression memberExpression = (MemberExpression)property.Body;
            PropertyInfo propInfo = (memberExpression.Member as PropertyInfo);

            // A field access gives FieldInfo, not PropertyInfo.
            if (propInfo == null)
                throw new ArgumentException("property is not a .NET property");

            return propInfo.Name;
        }

        /// <summary>
        /// Sets a value for a property, determining whether the value has actually changed and therefore whether
        /// we need to raise a change event.  Returns a boolean indicating whether it actually had to change the value 
        /// or not.
        /// </summary>
        /// <typeparam name="T">The type of the underlying value</typeparam>
        /// <param name="underlyingValue">A reference to the backing field for the property</param>
        /// <param name="newValue">The new value for the Property</param>
        /// <param name="property">The property being set</param>
        protected bool SetProperty<T>(ref T underlyingValue, T newValue, Expression<Func<T>> property)
        {
            // object.Equals treats two nulls as equal and uses the new value's Equals, so an equal
            // but distinct string raises nothing.
            bool hasChanged = !object.Equals(newValue, underlyingValue);

            if (hasChanged)
            {
                // Store before notifying so handlers read the new value.
                underlyingValue = newValue;
                this.OnPropertyChanged(property);
            }

            return hasChanged;
        }

        #region Discardable Members Overrides

        protected override void OnDiscarding()
        {
        }

        #endregion Discardable Members Overrides
    }
}
