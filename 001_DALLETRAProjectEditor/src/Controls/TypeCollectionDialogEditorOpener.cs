using System.Windows;

using MEFedMVVM.ViewModelLocator;

using DALLETRA.TransformFramework.Features.DataManipulation;
using DALLETRA.MvvmCore;
using DALLETRA.ViewModel;

namespace DALLETRA.ProjectEditor.Controls
{
  /// <summary>
  /// Provides the ability to open up a strongly typed  dialog editor editor bound to a TypeCollection object.
  /// </summary>
  public sealed class TypeCollectionDialogEditorOpener : DialogEditorOpener
  {
    #region Dependency Properties
    public static readonly DependencyProperty CollectionProperty =
       DependencyProperty.Register("Collection", typeof(TypeCollection), typeof(TypeCollectionDialogEditorOpener));

    public TypeCollection Collection
    {
      get { return (TypeCollection)GetValue(CollectionProperty); }
      set { SetValue(CollectionProperty, value); }
    }
    #endregion

    #region Overridden DependencyProperties
    /// <summary>
    /// Does nothing when Collection is null. Collection is reassigned only when the dialog returns
    /// true, so cancelling or closing leaves the property unchanged.
    /// </summary>
    protected override void ShowDialog()
    {
      TypeCollection collection = this.Collection;
      if (collection == null)
        return;

      // map type collection to viewmodel and set to view
      TypeCollectionEditorWindow w = new TypeCollectionEditorWindow()
      {
        Owner = Application.Current.MainWindow,
      };

      // The view model is taken from the window's DataContext, which must be a
      // TypeCollectionEditorViewModel.
      TypeCollectionEditorViewModel vm = w.DataContext as TypeCollectionEditorViewModel;
      vm.SetCollection(collection);
      bool? result = w.ShowDialog();
      if (result == true)
      {
        // Only transform back the response
        Collection = vm.GetCollection();
      }
    }
    #endregion
  }
}
