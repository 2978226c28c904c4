/*
 * When its trigger fires, closes the AvalonDock ManagedContent the action is attached to; if the
 * associated object is not a ManagedContent, nothing happens.
 */
namespace DALLETRA.ProjectEditor.TriggerActions
{
    using System.Windows;
    using System.Windows.Interactivity;
    using System.Windows.Media.Media3D;
    using AvalonDock;
    using DALLETRA.ViewModel;

    public class CloseWorkspaceAction : TargetedTriggerAction<ManagedContent>
    {
        protected override void Invoke(object parameter)
        {
            ManagedContent dockableContent = this.AssociatedObject as ManagedContent;
            if (dockableContent != null)
            {
                dockableContent.Close();
            }
        }
    }
}
