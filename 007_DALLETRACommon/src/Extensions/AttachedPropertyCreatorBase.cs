/*
 * Abstract base for named objects that build an AttachedProperty for a given target, leaving
 * equality and hashing to each subclass.
 */
using System;

namespace DALLETRA.Common.Extensions
{
    internal abstract class AttachedPropertyCreator
    {
        public abstract AttachedProperty Create(Object target);
        /// <summary>
        /// Declaring both abstract forces every concrete subclass to override Equals and
        /// GetHashCode together, so they stay consistent for hash-based lookups.
        /// </summary>
        public abstract override Boolean Equals(Object obj);
        public abstract override Int32 GetHashCode();

        protected AttachedPropertyCreator(String name)
        {
            Name = name;
        }

        public String Name { get; private set; }
    }
}
