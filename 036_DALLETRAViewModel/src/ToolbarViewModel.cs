/*
 * Base for toolbar view models whose visibility is kept in step through the mediator. Initial
 * visibility comes from the persister by ToolbarKey. A change to IsVisible is broadcast as
 * "SetToolbarVisibility", and every toolbar receives that message but applies it only when the key
 * matches its own.
 */
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    abstract class ToolbarViewModel : MediatorViewModel
    {
        bool m_isVisible;

        public ToolbarViewModel(IMediator mediator, IToolbarStatePersister persister)
            : base(mediator)
        {
            IsVisible = persister.IsVisible(ToolbarKey);
        }

        protected abstract string ToolbarKey
        {
            get;
        }

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);
            registrar.Add<ToolbarVisibility>("SetToolbarVisibility", SetVisibility);
        }

        void SetVisibility(ToolbarVisibility visibility)
        {
            if (visibility.ToolbarKey == ToolbarKey)
            {
                IsVisible = visibility.IsVisible;
            }
        }

        public bool IsVisible
        {
            get { return m_isVisible; }
            set
            {
                // Broadcasting only when SetProperty returns true stops a received message, which
                // sets the same value back, from being sent out again.
                if (SetProperty(ref m_isVisible, value, () => IsVisible))
                {
                    Mediator.NotifyColleagues("SetToolbarVisibility",
                        new ToolbarVisibility { ToolbarKey = ToolbarKey, IsVisible = value });
                }
            }
        }
    }
}
