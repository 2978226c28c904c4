/*
 * Accepts exactly the types whose Type.IsSerializable is true.
 */
using System;

namespace DALLETRA.ViewModel.TypeConstraints
{
    class SerializableConstraint : Constraint
    {
        public SerializableConstraint()
        {
        }

        public override bool SatisfiesConstraint(Type type)
        {
            return type.IsSerializable;
        }
    }
}
