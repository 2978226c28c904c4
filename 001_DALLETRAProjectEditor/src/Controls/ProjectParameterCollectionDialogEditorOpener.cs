/*
 * Opens the parameters editor as a modal dialog over the main window for the bound
 * ProjectParameterCollection. When the dialog returns true, the edited collection is assigned back
 * to the Collection dependency property.
 */
using DALLETRA.TransformFramework.Features.DataManipulation;
using System;
using System.Windows;
using DALLETRA.Serialization;
using DALLETRA.ViewModel;

namespace DALLETRA.ProjectEditor.Controls
{
    public class ProjectParameterCollectionDialogEditorOpener : DialogEditorOpener
    {
        #region Attribute

        public static readonly DependencyProperty CollectionProperty = DependencyProperty.Register("Collection", typeof(ProjectParameterCollection), typeof(ProjectParameterCollectionDialogEditorOpener));

        #endregion

        public ProjectParameterCollectionDialogEditorOpener()
        {
        }

        public ProjectParameterCollection Collection
        {
            get { return (ProjectParameterCollection)GetValue(CollectionProperty); }
            set { SetValue(CollectionProperty, value); }
        }

        protected override void ShowDialog()
        {
            var dialog = new ParametersEditorWindow() { Owner = Application.Current.MainWindow };
            var vm = dialog.DataContext as ParametersEditorViewModel;

            var collection = Collection;
            if (collection != null)
            {
                // Refresh runs before Clone, so the editor starts from the refreshed state.
                collection.Refresh();
            }
            // The same object handed to SetCollection is the one assigned back on confirmation; a
            // null Collection passes null to the view model.
            var clone = collection != null ? collection.Clone() : null;

            vm.SetCollection(clone);

            var okResult = dialog.ShowDialog();
            if (okResult == true)
            {
                // Only an explicit true result replaces Collection; false or null keeps the
                // original reference bound.
                this.Collection = clone;
            }
        }
    }
}
