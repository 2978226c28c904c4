/*
 * Template for renderers in a chain: each renderer says through CanProcess whether it handles a
 * given VisualViewModel and builds a WPF Visual for it through Create. Subclasses supply the test
 * and the construction. This base adds an Enabled switch that makes CanProcess false, and makes
 * Create throw instead of calling CreateInternal for any view model that CanProcess rejects.
 */
using System;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Visuals;
using System.Windows.Media;
using System.Diagnostics.CodeAnalysis;

namespace DALLETRA.ViewModel.Services
{
    public abstract class ChainedVisualRendererBase : IChainedVisualRenderer
    {
        #region Construction

        protected ChainedVisualRendererBase()
        {
            // New renderers start enabled, so a subclass takes part in processing unless something
            // switches it off.
            Enabled = true;
        }

        #endregion

        #region Properties

        public virtual bool Enabled
        {
            get;
            set;
        }

        public abstract string Name
        {
            get;
        }

        public abstract int Rank
        {
            get;
            set;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// This is the subclass's own test; CanProcess calls it only while Enabled is true.
        /// </summary>
        protected abstract bool CanProcessInternal(VisualViewModel viewModel);

        protected abstract Visual CreateInternal(VisualViewModel viewModel);

        #endregion

        #region Validation

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
            MessageId = "0", Justification = "Function ensures argument isn't null.")]
        private void CheckCanProcessViewModel(VisualViewModel viewModel)
        {
            if (!CanProcess(viewModel))
            {
                throw new InvalidOperationException(string.Format(@"This {0} cannot process the VisualViewModel '{1}'",
                    typeof(ChainedVisualRendererBase).Name, viewModel.GetType().FullName));
            }
        }

        #endregion

        #region Implementation of IChainedVisualRenderer

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
            MessageId = "0", Justification = "CanProcess ensures argument isn't null.")]
        public bool CanProcess(VisualViewModel viewModel)
        {
            // Short-circuit evaluation means a disabled renderer never calls CanProcessInternal.
            return Enabled && CanProcessInternal(viewModel);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
            MessageId = "0", Justification = "Function ensures argument isn't null.")]
        public Visual Create(VisualViewModel viewModel)
        {
            // Create repeats the CanProcess test, so disabling a renderer also makes Create throw
            // InvalidOperationException.
            CheckCanProcessViewModel(viewModel);
            return CreateInternal(viewModel);
        }

        #endregion
    }
}
