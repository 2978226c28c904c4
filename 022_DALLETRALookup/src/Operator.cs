/*
 * Base predicate for lookup entries: Test decides whether an input value matches.
 */
using System;

namespace DALLETRA.Lookup {
    
    [Serializable]
    public abstract class Operator<T> where T : IComparable<T> {

        public abstract bool Test(T value);

    }

}
