using System.Windows;

using MEFedMVVM.ViewModelLocator;

using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Visuals {
    /// <summary>
    /// ProjectEntryPointVisualViewModel is somewhat of a super classed InnerEntryPointVisualViewModel.
    /// In effect, they are the same class (with a very thin layer) but the potential exists to override the default functionality for a simple Behaviour project.
    /// </summary>
    public class ProjectEntryPointVisualViewModel : InnerEntryPointVisualViewModel {

        #region Construction and Destruction

        /// <summary>
        /// Internal, so only this assembly constructs it; every dependency passes unchanged to the
        /// base, making it behave as an inner entry point unless members are overridden.
        /// </summary>
        internal ProjectEntryPointVisualViewModel(ISocket socket, IUndoableActionAdder adder, IMediator mediator, IBatchManager manager)
            : base(socket, adder, mediator, manager) {
        }

        #endregion
    }
}
