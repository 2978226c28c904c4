namespace DALLETRA.ViewModel.Reference
{
    using System;
    using TypeBrowser;

    // This assumes that only a generic type can contain a generic type parameter, i.e. type is assumed
    // to always be open when a generic parameter is encountered.  ConnectorType violates this.
    // However, this supertype is abstract and it should be the responsiblity of the application that
    // uses this type to carry out the appropriate checks.  See class ConnectorDataType for an example.
    // Also, this particular specialisation of ProgrammaticGenericParameterConstraintsAttribute does
    // not distinguish the generic type parameters.  For the purposes of ODX, though, each generic
    // parameter has exactly the same constraints.
    internal class PrimitiveValueTypeGenericParameterConstraintsAttribute
        : ProgrammaticGenericParameterConstraintsAttribute
    {
        /// <summary>
        /// String is not a primitive type, so it is admitted by a separate comparison.
        /// </summary>
        private static readonly Type s_stringType = typeof(string);

        public PrimitiveValueTypeGenericParameterConstraintsAttribute(
            params string[] genericParameterNames)
            : base(genericParameterNames)
        {
        }

        protected override bool IsEligibleInternal(Type candidate, string genericParameterName)
        {
            return IsEligible(candidate);
        }

        /// <summary>
        /// The candidate must not be null, because its members are read without a check.
        /// </summary>
        internal static bool IsEligible(Type candidate)
        {
            // IsPrimitive holds only for the built-in numeric types, bool, char, IntPtr and
            // UIntPtr, so decimal, enums and structs are rejected.
            return (candidate.IsPrimitive && candidate.IsValueType) || candidate == s_stringType;
        }
    }
}
