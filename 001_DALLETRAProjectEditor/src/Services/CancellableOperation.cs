using DALLETRA.MvvmCore;
using DALLETRA.ViewModel.Services.Contracts;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.ProjectEditor.Services
{
    /// <summary>
    /// Exported as one shared runtime service for MEFedMVVM imports; it holds no per-call state
    /// itself.
    /// </summary>
    [ExportService(ServiceType.Runtime, typeof(ICancellableOperation))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class CancellableOperation : ViewModelBase, ICancellableOperation
    {

        public CancellableOperation()
        {
        }

        /// <summary>
        ///     Invokes a cancelable operation.
        /// </summary>
        /// <param name="title">Required. The dialog window's title.</param>
        /// <param name="description">Required. The description of this operation.</param>
        /// <param name="cancelDescription">Required. The description of the canceling action.</param>
        /// <param name="operation">Required. The operation that should be invoked.</param>
        /// <param name="cancelAction">Required. The action which is supposed to cancel the operation.</param>
        public void Invoke(string title, string description, string cancelDescription, Action operation, Action cancelAction)
        {
            // Each call gets its own instance, dialogue and flags. Invoke blocks until that
            // dialogue closes, because Show ends in ShowDialog.
            var op = new CancellableOperationInstance();
            op.Show(title, description, cancelDescription, operation, cancelAction);
        }
    }
}
