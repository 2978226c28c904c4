using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Data;
using DALLETRA.ViewModel;
using AvalonDock;

namespace DALLETRA.ProjectEditor.BlendBehaviors
{
    /// <summary>
    /// Provides a Blend behaviour to synchronise changes to <see cref="WorkspaceViewModelBase.IsFloating"/>.
    /// </summary>
    public class FloatingDocumentBehavior : Behavior<DocumentContent>
    {
        #region Attached Properties

        //Value-typed changed event handler
        private static void OnIsFloatingChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            // Fires for every change pushed by the OneWay binding set up in OnAttached.
            FloatingDocumentBehavior behavior = (FloatingDocumentBehavior)d;
            WorkspaceViewModelBase viewModel = behavior.ViewModel;

            if (viewModel != null)
                viewModel.IsFloating = (bool)args.NewValue;
        }

        /// <summary>
        /// Private, so it can only be set through the binding made in OnAttached.
        /// </summary>
        private static readonly DependencyProperty IsFloatingProperty = DependencyProperty.Register(
            "IsFloating", typeof(bool), typeof(FloatingDocumentBehavior),
            new PropertyMetadata(new PropertyChangedCallback(OnIsFloatingChanged)));

        private bool IsFloating
        {
            get { return (bool)GetValue(IsFloatingProperty); }
            set { SetValue(IsFloatingProperty, value); }
        }

        /// <summary>
        /// Backing field for <see cref="ViewModelProperty"/>.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            "ViewModel",
            typeof(WorkspaceViewModelBase),
            typeof(FloatingDocumentBehavior));

        #endregion Attached Properties

        /// <summary>
        /// Gets or sets the associated view model.
        /// </summary>
        /// <value>
        /// The view model.
        /// </value>
        public WorkspaceViewModelBase ViewModel
        {
            get { return (WorkspaceViewModelBase)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// Called after the behavior is attached to its host.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            // OneWay, from AvalonDock's floating flag into this behavior, so the change callback
            // relays it to the view model.
            Binding binding = new Binding 
            {
               Source = AssociatedObject,
               Path = new PropertyPath(DocumentContent.IsFloatingProperty),
               Mode = BindingMode.OneWay,
            };
            BindingOperations.SetBinding(this, FloatingDocumentBehavior.IsFloatingProperty, binding);    
        }

        #region Constructor

        /// <summary>
        /// Initializes a new instance of <see cref="FloatingDocumentBehavior"/> behavior.
        /// </summary>
        public FloatingDocumentBehavior()
        { }

        #endregion Constructor
    }
}
