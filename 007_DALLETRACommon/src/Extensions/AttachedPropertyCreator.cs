using DALLETRA.Extensions;

namespace DALLETRA.Common.Extensions
{
    /// <summary>
    /// Creates strongly-typed attached properties under a given name.
    /// </summary>
    /// <typeparam name="T">The type of the attached property's value.</typeparam>
    internal sealed class AttachedPropertyCreator<T> : AttachedPropertyCreator
    {
        /// <summary>
        /// Creates a new creator for the given name.
        /// </summary>
        /// <param name="name">The name of the attached property.</param>
        public AttachedPropertyCreator(string name)
            : base(name)
        {
        }

        /// <inheritdoc />
        public override AttachedProperty Create(object target)
        {
            return new AttachedProperty<T>(target, Name);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            var other = obj as AttachedPropertyCreator<T>;
            // Equality compares T through the exact generic type and the name, matching the hash
            // that combines name and typeof(T).
            return other != null && other.Name == Name;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return HashCodeHelper.GetHashCode(new object[] { Name, typeof(T) });
        }
    }
}
