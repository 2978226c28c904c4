using System.Windows;
using DALLETRA.Filters;
using DALLETRA.ViewModel;

namespace DALLETRA.ProjectEditor.Controls {
    /// <summary>
    /// Allows building a filter for a data set via the Filter Manager.
    /// </summary>
    public class FilterDialogEditorOpener : DialogEditorOpener {
        #region Dependency Properties

        /// <summary>
        /// Value property
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(FilterAndType), typeof(FilterDialogEditorOpener));

        /// <summary>
        /// Gets or sets a FilterAndType
        /// </summary>
        public FilterAndType Value {
            get { return (FilterAndType)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        #endregion

        /// <summary>
        /// Inititializes a new FilterDialogEditorOpener object.
        /// </summary>
        public FilterDialogEditorOpener() {
            // Intentionally empty
        }

        /// <summary>
        /// Opens a modal FilterManager... 
        /// </summary>
        protected override void ShowDialog() {
            var currentFilter = this.Value;
            // Value must be bound before the dialog is opened.
            if(currentFilter == null) {
                throw new System.NullReferenceException("Value has not been set");
            }

            FilterManagerWindow dlg = new FilterManagerWindow {
                Owner = Application.Current.MainWindow,
            };

            FilterBuilderViewModel vm = (FilterBuilderViewModel)dlg.Builder.DataContext;
            // Without a filter, the builder starts empty for the stored data type; otherwise it is
            // loaded with the existing filter.
            if(currentFilter.Filter == null) {
                vm.TargetDataType = currentFilter.DataType;
            } else {
                vm.SetFilterBuilderFilter(currentFilter.Filter, true);
            }
            var result = dlg.ShowDialog();
            // Cancelling leaves Value untouched.
            if(result == true) {
                bool cloneFailed;
                object root = vm.GetRootFilterClone(out cloneFailed);
                FilterAndType filter;
                // A failed clone keeps the same FilterAndType object, while a null root gives a
                // type-only FilterAndType, which drops the filter but keeps the data type.
                if(cloneFailed) {
                    filter = currentFilter;
                } else if(root == null) {
                    filter = new FilterAndType(currentFilter.DataType);
                } else {
                    filter = new FilterAndType(root);
                }

                // When the same object is assigned back, the dependency property does not register
                // a change, so bindings are not updated.
                this.Value = filter;
            }
        }
    }
}
