/*
 * Compares strings by equality of their lower-cased forms, so "Abc" and "ABC" are equal and hash
 * alike; two nulls are equal, and a null and a non-null are not.
 */
using System;
using System.Collections.Generic;

namespace DALLETRA.Lookup
{
    [Serializable]
    internal sealed class CaseAgnosticStringComparer : System.Collections.Generic.EqualityComparer<string>
    {
        public override bool Equals(string x, string y)
        {
            if ((x == null) && (y == null))
            {
                return true;
            }

            if ((x == null) || (y == null))
            {
                return false;
            }

            return x.ToLower().Equals(y.ToLower());
        }

        public override int GetHashCode(string obj)
        {
            return obj.ToLower().GetHashCode();
        }
    }
}
