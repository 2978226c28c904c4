using System.Windows;
using System.Windows.Interactivity;
using DALLETRA.WpfCommon;

namespace DALLETRA.ProjectEditor.TriggerActions
{
    /// <summary>
    /// When attached to a <see cref="FrameworkElement"/> trigger, the 
    /// action attempts to ensure the element is loaded and visible before
    /// attempting to give it the focus.
    /// </summary>
    public class FocusWhenAbleAction : TargetedTriggerAction<FrameworkElement>
    {
        /// <summary>
        /// When overridden in a derived class, executes the action.
        /// </summary>
        /// <param name="parameter">The value of this parameter is determined by the caller.</param>
        protected override void Invoke(object parameter)
        {
            // The associated object is used, not Target, so the focus goes to the element the
            // trigger is attached to.
            FrameworkElement element = this.AssociatedObject as FrameworkElement;

            // Does nothing when the action is not attached to a FrameworkElement.
            if (element != null)
                element.FocusWhenAble();
        }
    }
}
