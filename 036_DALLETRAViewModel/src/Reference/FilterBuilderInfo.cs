/*
 * Carries an owner object and a target data Type together.
 */
using System;

namespace DALLETRA.ViewModel.Reference
{
    internal struct FilterBuilderInfo
    {
        public object Owner;
        public Type TargetDataType;
    }
}
