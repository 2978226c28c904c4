using System;

namespace DALLETRA.ViewModel.Reference
{
    /// <summary>
    /// Encapsulates a generic method type parameter that is preset by the framework.
    /// </summary>
    public struct FixedGenericParameterInfo
    {
        /// <summary>
        /// The name of the generic type method parameter
        /// </summary>
        public String GenericParameterName { get; set; }

        /// <summary>
        /// The framework-assigned type of the generic method parameter.
        /// </summary>
        public Type PresetType { get; set; }
    }
}
