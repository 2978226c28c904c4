/*
 * Carries an untyped filter node, which drag handlers read from drop data.
 */
using System;

namespace DALLETRA.ViewModel.Reference
{
    internal class FilterNodeViewModelWrapper
    {
        public Object FilterNode
        {
            get;
            set;
        }
    }
}
