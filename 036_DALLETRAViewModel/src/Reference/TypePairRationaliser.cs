namespace DALLETRA.ViewModel.Reference
{
    using System;
    using System.Collections.Generic;
    using DALLETRA.Extensions;
    using System.Linq;

    /// <summary>
    /// Removes redundant and duplicate type restrictions.  For instance
    /// if the constraints on the generic argument T to a function are
    /// (T:Nullable&lt;int>, T:int?) then the function is simplified to
    /// (T:int?).  This is for type inference consumption purposes so that
    /// when you pass a parameter of type Nullable&lt;int> into the function
    /// you can deduce from the constraints that T is of type Nullable&lt;int>.
    /// If the restrictions (T:Nullable&lt;IComparable>, T:Nullable&lt;int>)
    /// are configured then the generated restriction is (T:Nullable&lt;int>)
    /// as this is more restrictive than Nullable&lt;IComparable>, but still
    /// valid
    /// </summary>
    internal sealed class TypePairRationaliser
    {
        private List<TypePair> m_pairs = new List<TypePair>();

        /// <summary>
        /// Initializes a new instance of the TypePairRationaliser class.
        /// </summary>
        public TypePairRationaliser()
        {
        }

        /// <summary>
        /// Adds the given type pairs to the rationaliser
        /// </summary>
        /// <param name="pairs">type pairs to include
        /// </param>
        public void AddRange(TypePair[] pairs)
        {
            m_pairs.AddRange(pairs);
        }


        /// <summary>
        /// Returns the rationalised version of the type pairs
        /// </summary>
        /// <returns>type paris with redundant type restrictions removed
        /// </returns>
        public TypePair[] GetRationalisedTypePairs()
        {
            // Each pass takes every pair for one generic parameter name and leaves one merged
            // pair, so the result holds one pair per name, in first-seen order.
            List<TypePair> pairs = new List<TypePair>();

            while (m_pairs.Count > 0)
            {
                TypePair first = m_pairs[0];
                // Pairs are grouped by parameter name, not by parameter identity, so two
                // parameters with the same name are merged.
                TypePair[] matches = m_pairs.Where(tp => tp.GenericParameter.Name == first.GenericParameter.Name).ToArray();

                IEnumerable<Type> enumerable =
                    from tp in matches
                    select tp.ConstrainedType;
                Type t = this.GetMostRestrictiveType(enumerable);
                
                // The constrained type is null when the parameter has no non-null constraints or
                // when no single constraint is assignable to all the others.
                pairs.Add(new TypePair(first.GenericParameter) { ConstrainedType = t });

                // Removing every match, including first, guarantees the loop shrinks the list and
                // ends.
                m_pairs.RemoveAll(tp => matches.Contains(tp));
            }

            return pairs.ToArray();
        }

        /// <summary>
        /// Picks the constraint that every other constraint is assignable from, e.g. from
        /// (IComparable, int) it picks int, since IComparable accepts int.
        /// </summary>
        private Type GetMostRestrictiveType(IEnumerable<Type> types)
        {
            IEnumerable<Type> restrictions = types.Where(t => t != null);

            if (restrictions.Count() == 0)
                return null;

            foreach (Type type in restrictions)
            {
                IEnumerable<Type> theRest =
                    from t in restrictions
                    where t != type
                    select t;

                bool isMostRestrictive = true;

                foreach (Type other in theRest)
                {
                    if (!other.IsAssignableFrom(type))
                    {
                        isMostRestrictive = false;
                        break;
                    }
                }

                if (isMostRestrictive)
                    return type;
            }

            // Reached for unrelated constraints such as (string, int), where neither is assignable
            // from the other.
            return null;
        }
    }
}
