/*
 * Mirrors a WorkspaceDockableContent's IsActiveDocument flag into the IsActiveDocument property of
 * a bound WorkspaceViewModelBase, one way from view to view model. A new ViewModel value and the
 * content's IsActiveDocumentChanged event both lead to the same Update. Update copies the current
 * flag, so the view model is refreshed whichever of the two changes last.
 */
using System.Windows;
using System.Windows.Interactivity;

using DALLETRA.ViewModel;

namespace DALLETRA.ProjectEditor.BlendBehaviors
{
    public class ActiveDocumentBehavior : Behavior<WorkspaceDockableContent>
    {
        #region Instantiation

        public ActiveDocumentBehavior()
        {
        }

        #endregion Instantiation

        protected override void OnAttached()
        {
            base.OnAttached();
            // Subscribed only while attached; OnDetaching removes the same handler so a detached
            // behavior stops writing to the view model.
            AssociatedObject.IsActiveDocumentChanged += AssociatedObject_IsActiveDocumentChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.IsActiveDocumentChanged -= AssociatedObject_IsActiveDocumentChanged;
        }

        #region Dependency Properties

        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register(
                "ViewModel",
                typeof(WorkspaceViewModelBase),
                typeof(ActiveDocumentBehavior),
                new PropertyMetadata(OnViewModelChanged));

        /// <summary>
        /// Runs whenever the ViewModel property receives a new value, so a newly bound view model
        /// picks up the content's current flag.
        /// </summary>
        private static void OnViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var behavior = (ActiveDocumentBehavior)d;
            behavior.Update();
        }

        public WorkspaceViewModelBase ViewModel
        {
            get { return (WorkspaceViewModelBase)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        #endregion Dependency Properties

        #region Events

        private void AssociatedObject_IsActiveDocumentChanged(object sender, System.EventArgs e)
        {
            Update();
        }

        #endregion Events

        #region Utility Methods

        private void Update()
        {
            WorkspaceViewModelBase viewModel = ViewModel;
            WorkspaceDockableContent content = AssociatedObject;

            // ViewModel can be set while the behavior is not attached, when AssociatedObject is
            // null; Update then does nothing.
            if (viewModel != null && content != null)
            {
                viewModel.IsActiveDocument = content.IsActiveDocument;
            }
        }

        #endregion Utility Methods
    }
}
