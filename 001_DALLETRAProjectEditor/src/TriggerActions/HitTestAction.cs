using DALLETRA.ProjectEditor.Contracts;
using DALLETRA.ViewModel;
using DALLETRA.ViewModel.Services.Contracts;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using DALLETRA.WpfCommon;

namespace DALLETRA.ProjectEditor.TriggerActions
{
    /// <summary>
    /// Specifies an abstract hit test.
    /// </summary>
    public abstract class HitTestAction : TargetedTriggerAction<FrameworkElement>
    {
        /// <summary>
        /// Backing field for <see cref="VisualMappingFilterProperty"/>.
        /// </summary>
        public static readonly DependencyProperty VisualMappingFilterProperty = DependencyProperty.Register(
            "VisualMappingFilter",
            typeof(IVisualMappingFilter),
            typeof(HitTestAction));

        /// <summary>
        /// Backing field for <see cref="CommandProperty"/>.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            "Command",
            typeof(ICommand),
            typeof(HitTestAction));

        /// <summary>
        /// Initializes a new instance of <see cref="HitTestAction"/>.
        /// </summary>
        protected HitTestAction()
        { }

        /// <summary>
        /// Gets or sets the visual-to-model mapping filter.
        /// </summary>
        public IVisualMappingFilter VisualMappingFilter
        {
            get { return (IVisualMappingFilter)GetValue(VisualMappingFilterProperty); }
            set { SetValue(VisualMappingFilterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command to execute upon successful hit test.
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Gets the target framework element.
        /// </summary>
        protected FrameworkElement FrameworkElement { get; private set; }

        /// <summary>
        /// Called when the <see cref="TargetedTriggerAction{T}.Target" /> property changed.
        /// </summary>
        /// <param name="oldTarget">The old target.</param>
        /// <param name="newTarget">The new target.</param>
        protected override void OnTargetChanged(FrameworkElement oldTarget, FrameworkElement newTarget)
        {
            base.OnTargetChanged(oldTarget, newTarget);
            // Cached so derived actions can read the target without casting it again.
            this.FrameworkElement = newTarget;
        }
        
        /// <summary>
        /// Outputs the result.
        /// </summary>
        /// <param name="items">The items.</param>
        protected void OutputResult(IEnumerable<object> items)
        {
            // Read once so a change between the check and the call cannot cause a null
            // dereference.
            ICommand command = this.Command;
            if (command != null)
            {
                // The items are materialised into an array, so the command receives a fixed
                // snapshot rather than a lazy sequence.
                command.Execute(items.ToArray());
            }
        }
    }
}
