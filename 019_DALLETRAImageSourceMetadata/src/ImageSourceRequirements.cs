using System;
using DALLETRA.Common;
using DALLETRA.Extensions;

namespace DALLETRA.ImageSourceMetadata
{
    /// <summary>
    /// Tells which side of the picture the requested Size applies to; Both means width and height
    /// are each that size.
    /// </summary>
    public enum ImageDimension
    {
        Width = 0,
        Height = 1,
        Both = 2,
        /// <summary>
        /// Same as Width.
        /// </summary>
        Horizontal = Width,
        /// <summary>
        /// Same as Height.
        /// </summary>
        Vertical = Height,
        /// <summary>
        /// Same as Both.
        /// </summary>
        TwoDimensional = Both
    }

    /// <summary>
    /// One specific match between a specific image source candidate and the requirements that we need to image source to meet.
    /// New, <see cref="ImageSourceMatchCriterion"/> may be added in the future.
    /// </summary>
    public enum ImageSourceMatchCriterion
    {
        /// <summary>
        /// None is the default value, so a default ImageSourceResult reports no match.
        /// </summary>
        None,
        AdorningAttribute, //matches required target and size
        ObjectState, //matches required target
        ObjectType, //matches required target type
        Other,
        Exact, //matches the required target exactly
        Type, //matches the required target's type
        ExactType, //matches the required target type exactly
        Fallback, //a general image used when nothing specific matches
        Length, //matches the required size in length
        Width //matches the required size in width
    }

    /// <summary>
    /// A single image source candidate.
    /// </summary>
    public struct ImageSourceResult
    {
        public System.Windows.Media.ImageSource Candidate { get; set; }
        public ImageSourceMatchCriterion MatchCriterion { get; set; }

        /// <summary>
        /// In both Width and Height dimensions.
        /// 
        /// If BOTH Width and Height are non-zero, then they must be equal.
        /// If only ONE of Width or Height is non-zero, then requirements!=Both (otherwise, clients can't tell the Size is equal to Width or Height).
        /// If both Width and Height are zero then requirements!=Both and Size is only set when MatchCriterion==AdorningAttribute.
        /// </summary>
        public int Size { get; set; }
    }

    /// <summary>
    /// Immutable request for a picture, usable as a dictionary key because equality covers every
    /// field.
    /// </summary>
    public sealed class ImageSourceRequirements
    {
        public ImageSourceRequirements(object target, int size, ImageDimension dimension)
        {
            // Target may be a System.Type or an instance; null is rejected.
            ArgumentValidator.CheckForNullReference(target, "target");
            // Size must be at least 1; zero or negative sizes are rejected before any state is
            // set.
            ArgumentValidator.CheckForIndexOutOfRange(size, 1, "size");

            Target = target;
            Size = size;
            Dimension = dimension;
        }

        /// <summary>
        /// Gets whether <see cref="Target"/> is a <see cref="System.Type"/>
        /// or it is an instance of a type which we want source for.
        /// </summary>
        public object Target { get; private set; }

        /// <summary>
        /// The dimension we want to image source to correspond to.
        /// </summary>
        public ImageDimension Dimension { get; private set; }

        /// <summary>
        /// The size in the <see cref="Dimension"/> dimension we want.
        /// </summary>
        public int Size { get; private set; }

        public override bool Equals(object obj)
        {
            var isr = obj as ImageSourceRequirements;
            if (isr == null)
                return false;

            // Target is compared by reference, so two requests for equal but distinct objects are
            // different keys; Type targets compare equal because each type has one Type instance.
            return Target == isr.Target
                   && Dimension == isr.Dimension
                   && Size == isr.Size;
        }

        public override int GetHashCode()
        {
            // Target is never null after construction, so calling GetHashCode on it cannot throw;
            // it must agree with the reference comparison in Equals.
            return HashCodeHelper.GetHashCode(Target.GetHashCode(), Dimension.GetHashCode(), Size.GetHashCode());
        }
    }
}
