using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel.Composition;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using MEFedMVVM.ViewModelLocator;

using Cinch;

using DALLETRA.Common;
using DALLETRA.Extensions;

using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;

using DALLETRA.TypeEditor.Wpf;
using DALLETRA.TypeConversion;

using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// Represents a view model for the list editor.
    /// </summary>
    [ExportViewModel("DALLETRA.ViewModel.ListEditorViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class ListEditorViewModel : DialogViewModelBase
    {
        #region Private variables
        private IMessageBoxHelper m_helper;
        private Type m_dataType;
        private bool m_isStringTypeData;
        private ITypeEditorSource m_typeEditorSource;
        private object m_newValue;
        private ObservableCollection<ListItemViewModel> m_listItemsSource;
        private bool m_canAddNullValues;
        private IGridViewColumnDescriptor[] m_columnSource;
        #endregion

        #region Constructor(s)
        /// <summary>
        /// Initializes a new instance of the ListEditorViewModel class.
        /// </summary>
        /// <param name="typeEditorSource">The source of type editors.</param>
        /// <param name="helper">The message box helper.</param>
        /// <param name="status">The owner status provider.</param>
        /// <param name="mediator">The mediator for the view model.</param>
        [ImportingConstructor]
        public ListEditorViewModel(ITypeEditorSource typeEditorSource, IMessageBoxHelper helper, IViewAwareStatus status,
            IMediator mediator)
            : base(status, mediator)
        {
            ArgumentValidator.CheckForNullReference(typeEditorSource, "typeEditorSource");
            ArgumentValidator.CheckForNullReference(helper, "helper");

            TypeEditorSource = typeEditorSource;
            m_helper = helper;
            // All edits go to this backing collection. ListItems is only a sorted view over it.
            m_listItemsSource = new ObservableCollection<ListItemViewModel>();
            ListItems = CreateListItemsView(m_listItemsSource);
            // Goes through the setter so CanAddNullValues, IsStringTypeData and NewValue get
            // initialised. m_dataType starts null, so this always counts as a change.
            DataType = typeof(object);
            CreateCommands();
        }

        /// <summary>
        /// Creates special commands to be used in preference to the main dialog commands in base.
        /// </summary>
        private void CreateCommands()
        {
            AddCommand = new RelayCommand(AddNewValue);
            AddNullCommand = new RelayCommand(AddNullValue);
            DeleteCommand = new RelayCommand(DeleteSelectedItems, CanDeleteSelectedItems);
            PromoteCommand = new RelayCommand(PromoteSelection, CanPromoteSelection);
            DemoteCommand = new RelayCommand(DemoteSelection, CanDemoteSelection);
        }
        #endregion

        #region Public properties
        #region DataType property
        /// <summary>
        /// Gets or sets the type of the data in the items in the list.
        /// </summary>
        /// <exception cref = "ArgumentNullException">The value is null.</exception>
        public Type DataType
        {
            get
            {
                return m_dataType;
            }

            set
            {
                ArgumentValidator.CheckForNullReference(value, "value");

                // Dependent properties are only recomputed when the type actually changes. Setting
                // the same type again keeps the current NewValue.
                if (SetProperty(ref m_dataType, value, () => DataType))
                {
                    // Only reference types accept null. For example, int and int? both give false,
                    // while string gives true.
                    CanAddNullValues = !value.IsValueType;
                    IsStringTypeData = typeof(string).IsAssignableFrom(value);
                    // Strings start as empty rather than null. Adding an untouched entry then
                    // converts an empty string instead of taking the null path.
                    NewValue = typeof(string).IsAssignableFrom(value) ? String.Empty : value.GetDefaultValue();
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets a value indicating whether the values entered must be strings.
        /// </summary>
        public bool IsStringTypeData
        {
            get
            {
                return m_isStringTypeData;
            }

            private set
            {
                SetProperty(ref m_isStringTypeData, value, () => IsStringTypeData);
            }
        }

        #region TypeEditorSource property
        /// <summary>
        /// Gets the source of type editors.
        /// </summary>
        public ITypeEditorSource TypeEditorSource
        {
            get
            {
                return m_typeEditorSource;
            }

            private set
            {
                m_typeEditorSource = value;
            }
        }
        #endregion

        #region NewValue property
        /// <summary>
        /// Gets or sets an entry value which will be added to the list when requested.
        /// </summary>
        public object NewValue
        {
            get
            {
                return m_newValue;
            }

            set
            {
                SetProperty(ref m_newValue, value, () => NewValue);
            }
        }
        #endregion

        /// <summary>
        /// Sets the specified items as the current contents of the list.
        /// </summary>
        /// <param name="items">The new items.</param>
        public void SetItems(object[] items)
        {
            // Replaces all contents, with sequences restarting at 0 in array order. A null array
            // throws.
            m_listItemsSource.Clear();
            int sequence = 0;
            foreach (object obj in items)
            {
                m_listItemsSource.Add(new ListItemViewModel(obj) { Sequence = sequence++ });
            }
        }
        #endregion

        #region ListItems collection
        /// <summary>
        /// Gets the list items.
        /// </summary>
        public ICollectionView ListItems { get; private set; }

        /// <summary>
        /// Creates a CollectionView over the specified list.
        /// </summary>
        /// <param name="listItems">The list to view.</param>
        /// <returns>An ICollectionView instance.</returns>
        private ICollectionView CreateListItemsView(ObservableCollection<ListItemViewModel> listItems)
        {
            CollectionViewSource viewSource = new CollectionViewSource { Source = listItems };
            // Display order comes from Sequence, not from position in m_listItemsSource.
            // Reordering therefore only rewrites Sequence values and then refreshes the view.
            viewSource.SortDescriptions.Add(new SortDescription("Sequence", ListSortDirection.Ascending));
            return viewSource.View;
        }
        #endregion

        #region AddCommand command (not from interface)
        /// <summary>
        /// Gets the command to add a new item based on the NewValue entry value.
        /// </summary>
        public ICommand AddCommand { get; private set; }

        /// <summary>
        /// Adds a new item to the list based on the entry value.
        /// </summary>
        /// <param name="param">The command parameter.</param>
        private void AddNewValue(object param)
        {
            object newValue = NewValue;
            
            object convertedValue = null;
            // A null entry counts as converted and is added as null without calling the converter.
            bool convertedOk = (newValue == null);
            
            // Convert the entry value to the appropriate output type only if the value is not null
            // and can therefore be safely converted (since unmanageable conversions may cause exceptions)...
            if (!convertedOk)
            {
                bool failed;
                convertedValue = ConverterFactory.Convert(newValue, DataType, out failed);
                convertedOk = !failed;
            }
            
            // ... otherwise display a warning.
            if (!convertedOk)
            {
                string messageBoxCaption = DALLETRA.Resources.TextResources.MessageBox_Caption_ListEditor;
                string messageBoxMessage = DALLETRA.Resources.TextResources.MessageBox_Text_CannotConvertValue;
                // On a failed conversion nothing is added and NewValue is kept for correction.
                m_helper.Show("MessageBox_Warning_Ok", messageBoxCaption, messageBoxMessage);
                return;
            }

            // Using Count as the next sequence places the item last. This relies on sequences
            // staying contiguous from 0 to Count-1, which SetItems, deletion and reordering all
            // maintain.
            int sequenceNumber = m_listItemsSource.Count;
            m_listItemsSource.Add(new ListItemViewModel(convertedValue) { Sequence = sequenceNumber });
        }
        #endregion

        #region AddNullCommand command (not from interface)
        /// <summary>
        /// Gets the command to add a new item with a value of null.
        /// </summary>
        public ICommand AddNullCommand { get; private set; }

        /// <summary>
        /// Adds a new item to the list with a value of null.
        /// </summary>
        /// <param name="param">The command parameter.</param>
        private void AddNullValue(object param)
        {
            int sequenceNumber = m_listItemsSource.Count;
            m_listItemsSource.Add(new ListItemViewModel(null) { Sequence = sequenceNumber });
        }

        #region CanAddNullValues property
        /// <summary>
        /// Gets a value indicating whether null values can be added to lists with the current DataType,
        /// which should be true if, and only if, the type is not a value type.
        /// </summary>
        /// <remarks>This property value is set whenever the DataType property is set.</remarks>
        public bool CanAddNullValues
        {
            get
            {
                return m_canAddNullValues;
            }

            private set
            {
                SetProperty(ref m_canAddNullValues, value, () => CanAddNullValues);
            }
        }
        #endregion

        #endregion

        #region ColumnSource property
        /// <summary>
        /// Gets the descriptions of the columns to be displayed.
        /// </summary>
        public IGridViewColumnDescriptor[] ColumnSource
        {
            get
            {
                if (m_columnSource == null)
                {
                    // Built once on first read and cached.
                    m_columnSource = CreateColumnSource();
                }

                return m_columnSource;
            }
        }

        /// <summary>
        /// Creates the column descriptions to be displayed.
        /// </summary>
        /// <returns>An array of IGridViewColumnDescriptor instances.</returns>
        private IGridViewColumnDescriptor[] CreateColumnSource()
        {
            // Template names are resource keys that the view resolves. Widths are in
            // device-independent units.
            const string columnHeaderTemplateKey = "GridViewColumnHeaderTemplate";
            return new GridViewColumnDescriptor[]
            {
                new GridViewColumnDescriptor
                {
                    Header = DALLETRA.Resources.TextResources.ColHeader_Index, 
                    HeaderTemplateName = columnHeaderTemplateKey, 
                    CellTemplateName = "RowNumberTemplate", 
                    Width = 40
                },
                new GridViewColumnDescriptor
                {
                    Header = DALLETRA.Resources.TextResources.ColHeader_Value,
                    HeaderTemplateName = columnHeaderTemplateKey,
                    CellTemplateName = "ListEditorItemTemplate",
                    Width = 250
                }
            };
        }

        #endregion

        #region DeleteCommand command (not from interface)
        /// <summary>
        /// Gets the command to delete the selected items from the list.
        /// </summary>
        public ICommand DeleteCommand { get; private set; }

        /// <summary>
        /// Determines whether any items are currently selected and can therefore be deleted.
        /// </summary>
        /// <param name="param">The command parameter.</param>
        /// <returns>
        /// true if any items are selected and can be deleted; otherwise false.
        /// </returns>
        private bool CanDeleteSelectedItems(object param)
        {
            return m_listItemsSource.Any(vm => vm.IsSelected);
        }

        /// <summary>
        /// Deletes any items currently selected from the list.
        /// </summary>
        /// <param name="param">The command parameter.</param>
        private void DeleteSelectedItems(object param)
        {
            // ToArray takes a snapshot, so removing items does not change the collection being
            // enumerated.
            ListItemViewModel[] selectedItems = m_listItemsSource.Where(vm => vm.IsSelected).ToArray();
            foreach (ListItemViewModel itemViewModel in selectedItems)
            {
                m_listItemsSource.Remove(itemViewModel);
            }

            // Renumbers in view order to close the gaps deletion leaves. Example: remaining
            // sequences 0, 2, 3 become 0, 1, 2.
            UpdateConnectorViewModelSequences(ListItems.OfType<ListItemViewModel>());
        }

        /// <summary>
        /// Updates the sequence numbers of the specified list item view models.
        /// </summary>
        /// <param name="list">The list of list item view models to update.</param>
        private void UpdateConnectorViewModelSequences(IEnumerable<ListItemViewModel> list)
        {
            int sequence = 0;
            foreach (ListItemViewModel itemViewModel in list)
            {
                // Sequences become 0 to n-1 in enumeration order, so the caller's list order
                // becomes the display order.
                itemViewModel.Sequence = sequence++;
            }
        }
        #endregion

        #region PromoteCommand command
        /// <summary>
        /// Gets the command to promote the selected items in the list to be closer to the top of the list.
        /// </summary>
        public ICommand PromoteCommand { get; private set; }
        #endregion


        #region DemoteCommand command (not from interface)
        /// <summary>
        /// Gets the command which demotes the selected items in the list to be closer to the end of the list.
        /// </summary>
        public ICommand DemoteCommand { get; private set; }

        /// <summary>
        /// Determines whether it is possible to promote the selected items towards the front of the list, which is any
        /// selected items are not already at the front of the list.
        /// </summary>
        /// <param name="param">The command parameter.</param>
        /// <returns>true if it is possible to promote the selected items; otherwise false.</returns>
        private bool CanPromoteSelection(object param)
        {
            var items = ListItems.Cast<ListItemViewModel>();
            ListItemViewModel front = items.FirstOrDefault();
            // Disabled on an empty list, when nothing is selected, or when the first item is
            // selected, since it cannot move up.
            return (front != null && !front.IsSelected && items.FirstOrDefault(vm => vm.IsSelected) != null);
        }

        /// <summary>
        /// Promotes any selected items in the list to be closer to the front of the list, which shifts them up one
        /// position each, but without causing them to replace their non-selected neighbours.
        /// </summary>
        /// <param name="param">The command parameter.</param>
        private void PromoteSelection(object param)
        {
            // Presized to the item count because every item is copied into it.
            List<ListItemViewModel> promotedList = new List<ListItemViewModel>(m_listItemsSource.Count);
            foreach (ListItemViewModel itemViewModel in ListItems.OfType<ListItemViewModel>())
            {
                if (itemViewModel.IsSelected)
                {
                    // Inserting before the last item added moves a selected item up one place, and
                    // a run of selected items moves as a block. Example: [A, B*, C*] builds [A],
                    // then [B, A], then [B, C, A]. Index -1 cannot occur because
                    // CanPromoteSelection rejects a selected first item.
                    promotedList.Insert(promotedList.Count - 1, itemViewModel);
                }
                else
                {
                    promotedList.Add(itemViewModel);
                }
            }

            UpdateConnectorViewModelSequences(promotedList);
            // Refresh re-applies the Sequence sort, because changing Sequence alone does not
            // reorder this view.
            ListItems.Refresh();
        }

        /// <summary>
        /// Determines whether it is possible to demote the selected items towards the end of the list, which is any
        /// selected items are not already at the end of the list.
        /// </summary>
        /// <param name="param">The command parameter.</param>
        /// <returns>true if it is possible to demote the selected items; otherwise false.</returns>
        private bool CanDemoteSelection(object param)
        {
            var items = ListItems.Cast<ListItemViewModel>();
            ListItemViewModel last = items.LastOrDefault();
            // Disabled on an empty list, when nothing is selected, or when the last item is
            // selected, since it cannot move down.
            return (last != null && !last.IsSelected && items.FirstOrDefault(vm => vm.IsSelected) != null);
        }

        /// <summary>
        /// Demotes any selected items in the list to be closer to the end of the list, which shifts them down one
        /// position each, but not allowing them to replace the selected item below them. This means that a series of
        /// selected items at the end of the list are all treated as a group and shifted into places one from the end.
        /// </summary>
        /// <param name="param">The command parameter.</param>
        private void DemoteSelection(object param)
        {
            List<ListItemViewModel> demotedList = new List<ListItemViewModel>();
            // Walks from the end so the promote algorithm can be reused. The result is reversed
            // back afterwards.
            foreach (ListItemViewModel itemViewModel in ListItems.OfType<ListItemViewModel>().Reverse())
            {
                if (itemViewModel.IsSelected)
                {
                    // This is the promote step applied to the reversed list. Example: [A*, B, C]
                    // walks C, B, A* and builds [C], then [C, B], then [C, A, B], which reverses
                    // to [B, A, C].
                    demotedList.Insert(demotedList.Count - 1, itemViewModel);
                }
                else
                {
                    demotedList.Add(itemViewModel);
                }
            }

            demotedList.Reverse();
            UpdateConnectorViewModelSequences(demotedList);
            ListItems.Refresh();
        }
        #endregion
    }
}
