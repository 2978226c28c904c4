using System.Linq;

namespace DALLETRA.Lookup
{
    /// <summary>
    /// Defines the public interface for a lookup mechanism that populates a set of output parameters.
    /// </summary>
    public interface ILookup
    {
        /// <summary>
        /// Gets the name of the lookup.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the default values held in the lookup.
        /// </summary>
        OutputParameterSet DefaultValues { get; }

        /// <summary>
        /// Searches the lookup for the output values for a set of input values.
        /// </summary>
        /// <param name="ips">The input values.</param>
        /// <returns>The output values.</returns>
        OutputParameterSet Find(InputParameterSet ips);
    }
}
