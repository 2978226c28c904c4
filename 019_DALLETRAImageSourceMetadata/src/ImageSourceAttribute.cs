using System;
using System.Windows.Media;

namespace DALLETRA.ImageSourceMetadata
{
    /// <summary>
    /// Marks a type as an image source providing type and provides a key to be used when
    /// finding an instance of that type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    public abstract class ImageSourceAttribute : Attribute
    {
        /// <summary>
        /// The key is stored as given; null or empty is not rejected.
        /// </summary>
        public ImageSourceAttribute(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }

        /// <summary>
        /// Each derived attribute decides how its picture is produced for the tagged type.
        /// </summary>
        public abstract ImageSource GetSource();
    }
}
