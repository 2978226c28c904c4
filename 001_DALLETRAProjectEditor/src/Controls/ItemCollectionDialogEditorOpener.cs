/*
 * Opens a modal list editor over the application's main window for the items of the Collection
 * property and, on OK, writes the edited values back. Nothing happens while Collection is null.
 */
using System.Linq;
using System.Windows;

using DALLETRA.TransformFramework.Features.Collections;
using DALLETRA.ViewModel;

namespace DALLETRA.ProjectEditor.Controls
{
    public class ItemCollectionDialogEditorOpener : DialogEditorOpener
    {
        #region Instantiation

        public ItemCollectionDialogEditorOpener()
        {
        }

        #endregion Instantiation

        #region Properties

        public static readonly DependencyProperty CollectionProperty =
            DependencyProperty.Register(
                "Collection",
                typeof(ItemCollection),
                typeof(ItemCollectionDialogEditorOpener));

        public ItemCollection Collection
        {
            get { return (ItemCollection)GetValue(CollectionProperty); }
            set { SetValue(CollectionProperty, value); }
        }

        #endregion Properties

        protected override void ShowDialog()
        {
            ItemCollection itemCollection = Collection;
            if (itemCollection == null)
            {
                return;
            }

            // The view model is taken from the window's own DataContext, not created here.
            var window = new ListEditorWindow { Owner = Application.Current.MainWindow };
            var viewModel = window.DataContext as ListEditorViewModel;
            viewModel.DataType = itemCollection.ItemType;
            viewModel.SetItems(itemCollection.Items);

            bool? result = window.ShowDialog();
            if (result == true)
            {
                // Only ListItemViewModel entries are kept, in list order, because OfType drops
                // anything else in ListItems; cancelling leaves Items untouched.
                itemCollection.Items =
                    viewModel.ListItems.OfType<ListItemViewModel>().Select(i => i.Value).ToArray();

                // Assign a clone so that the dependency property receives a new value
                // and notifies its listeners.
                Collection = itemCollection.Clone();
            }
        }
    }
}
