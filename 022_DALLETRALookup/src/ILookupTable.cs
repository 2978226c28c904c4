using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Lookup.Metadata;

namespace DALLETRA.Lookup
{
    /// <summary>
    /// Defines a lookup table which maintains a collection of input parameters, output parameters and their values.
    /// </summary>
    public interface ILookupTable : ILookup
    {
        /// <summary>
        /// Gets the input parameters of the lookup table (referenced when searching).
        /// </summary>
        KeyValuePair<string, System.Type>[] InputParameters { get; }

        /// <summary>
        /// Gets the output parameters of the lookup table (looked up).
        /// </summary>
        KeyValuePair<string, System.Type>[] OutputParameters { get; }
    }
}
