/*
 * Limits each named generic parameter to enum types. Any candidate that is an enum is eligible,
 * and the parameter name is not consulted.
 */
using System;
using DALLETRA.Common;
using DALLETRA.Extensions;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features
{
    public class EnumConstraintAttribute : ProgrammaticGenericParameterConstraintsAttribute
    {
        public EnumConstraintAttribute(params string[] genericParameterNames)
            : base(genericParameterNames)
        {
        }

        protected override bool IsEligibleInternal(Type candidate, string genericParameterName)
        {
            return candidate.IsEnum;
        }
    }
}
