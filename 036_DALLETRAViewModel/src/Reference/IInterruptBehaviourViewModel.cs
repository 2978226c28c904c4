/*
 * Exposes an interrupt behaviour to views, with change notification, a settable selection flag and
 * Refresh.
 */
using System.ComponentModel;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Reference
{
    public interface IInterruptBehaviourViewModel : INotifyPropertyChanged
    {
        IInterruptBehaviour InterruptBehaviour { get;  }
        void Refresh();
        bool IsSelected { get; set; }
    }
}
