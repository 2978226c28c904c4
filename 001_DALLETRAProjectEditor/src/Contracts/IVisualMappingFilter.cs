using System.Windows.Media;

namespace DALLETRA.ProjectEditor.Contracts
{
    /// <summary>
    /// Implementations convert a visual into another object. The obj parameter holds the result
    /// when Map returns true.
    /// </summary>
    public interface IVisualMappingFilter
    {
        /// <returns>true if the given visual was successfully converted, false if not.</returns>
        bool Map(Visual visual, out object obj);
    }
}
