/*
 * Backs an editor for a lookup table made of typed input parameters, one to three outputs and a
 * tree of entries hung under a hidden root node, together with a test panel and grid column
 * descriptors that follow the outputs. Edits to inputs, outputs and entries go through methods
 * that forward the same change to the test view model, the entries and the grid columns, often
 * empty the clipboard, and finally set IsDirty, which drops the cached compiled table and
 * neutralises the test panel. Saving turns the editor state into LookupTableMetadata, numbering
 * types and outputs so entries can refer to them by id, and hands it to the store. Opening reads
 * metadata back, rebuilding outputs first and then entries, which create inputs on demand as they
 * name them. Cut, copy, paste, delete, editing and move commands all act on SelectedEntry, which
 * the tree's selection-changed command keeps current.
 */
using Cinch;
using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Extensions;
using DALLETRA.Lookup;
using DALLETRA.Lookup.Metadata;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.TypeBrowser;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.IO;
using TextResources = DALLETRA.Resources.TextResources;
using LookupTableParameterViewModel = DALLETRA.ViewModel.LookupTableParameterViewModel;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// The mediator messages sent from IsActiveDocument announce an instance as the active lookup
    /// table editor, node hierarchy and saveable all at once.
    /// </summary>
    public sealed class LookupTableViewModel : WorkspaceViewModelBase
                                             , ILookupTableEditor
                                             , INodeHierarchy
                                             , ISaveable
                                             , IDirtyMonitor
                                             , IFocusService
    {
        /// <summary>
        /// Upper bound on Outputs: CanAddOutput compares against it, and LoadMetadata clears the
        /// editor instead of loading a file that defines more table outputs.
        /// </summary>
        internal static readonly int MaxOutputs = 3;

        /// <summary>
        /// Services supplied to the constructor, each checked for null there; the shown code never
        /// reassigns them afterwards.
        /// </summary>
        private ITypeSelector m_typeSelector;
        private IMessageBoxHelper m_helper;
        private IPersistentFileSelector m_fileSelector;
        private ILookupTableStore m_store;
        private IDirectoryCoordinator m_coordinator;
        private ILongOperationService m_service;
        private IClipboard m_clipboard;

        /// <summary>
        /// Owns the dirty flag and the IsDirtyChanged event, and is handed Save so that CanClose
        /// can offer to save before discarding changes.
        /// </summary>
        private DirtyHandler m_dirtyHandler;
        /// <summary>
        /// Mirror of the parameter list used by the test panel; every add, rename, retype and
        /// remove of an input or output is forwarded with the same name and position so its order
        /// matches Inputs and Outputs.
        /// </summary>
        private LookupTableTestViewModel m_testViewModel = new LookupTableTestViewModel();

        /// <summary>
        /// Counters behind the default names I1, I2 and O1, O2; each restarts at zero when its
        /// collection is empty, so a cleared or freshly loaded table numbers from 1 again.
        /// </summary>
        private int m_inputIndex;
        private int m_outputIndex;

        #region Description
        /// <summary>
        /// Static, so it is shared by every editor instance in the process and each new or cleared
        /// table gets a name that has not been handed out before.
        /// </summary>
        private static int s_index = 0;

        private string m_name;
        private string m_fileName;

        /// <summary>
        /// Null or whitespace values are silently ignored; only an actual change refreshes
        /// FileName, marks the table dirty and raises StateChanged.
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set
            {
                if (!string.IsNullOrWhiteSpace(value) &&
                    SetProperty<string>(ref m_name, value, () => Name))
                {
                    UpdateFileName();
                    IsDirty = true;
                    OnStateChanged();
                }
            }
        }

        /// <summary>
        /// Used when the name changes from code rather than from the property grid, so the grid is
        /// told to refresh and show the new TableName.
        /// </summary>
        private void UpdateName(string name)
        {
            Name = name;
            Mediator.NotifyColleagues<object>("RefreshPropertyGrid", null);
        }

        /// <summary>
        /// The private setter raises StateChanged only when the value really differs.
        /// </summary>
        public string FileName
        {
            get { return m_fileName; }
            private set
            {
                if (m_fileName != value)
                {
                    m_fileName = value;
                    OnStateChanged();
                }
            }
        }

        /// <summary>
        /// With no saved path from the coordinator, an unsaved table shows its own Name; once a
        /// path exists only its last segment is shown, without folders.
        /// </summary>
        private void UpdateFileName()
        {
            string path = m_coordinator.GetLookupTablePath();
            if (path == null)
            {
                FileName = Name;
            }
            else
            {
                FileName = Path.GetFileName(path);
            }
        }

        /// <summary>
        /// Raised when Name or FileName changes, so listeners can refresh a caption built from
        /// them.
        /// </summary>
        public event EventHandler StateChanged;

        /// <summary>
        /// The delegate is copied to a local first so a handler removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        private void OnStateChanged()
        {
            EventHandler handler = StateChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Joins the resource prefix with the pre-incremented shared counter, so the first table in
        /// a run gets suffix 1, the next 2, and so on.
        /// </summary>
        private static string GetNextNewLookupTableName()
        {
            return string.Format("{0}{1}",
                                 TextResources.Name_Lookup,
                                 ++s_index);
        }

        private bool m_hasDefaultValue;

        /// <summary>
        /// A change is pushed to every output so their default value cells follow it, and the
        /// property grid is refreshed because the value may have been set from code.
        /// </summary>
        public bool HasDefaultValue
        {
            get { return m_hasDefaultValue; }
            set
            {
                if (SetProperty<bool>(ref m_hasDefaultValue, value, () => HasDefaultValue))
                {
                    IsDirty = true;
                    foreach (LookupTableOutputViewModel output in Outputs)
                    {
                        output.HasDefaultValue = value;
                    }
                    Mediator.NotifyColleagues<object>("RefreshPropertyGrid", null);
                }
            }
        }
        #endregion

        private ObservableCollection<LookupTableInputViewModel> m_inputs
            = new ObservableCollection<LookupTableInputViewModel>();

        public ObservableCollection<LookupTableInputViewModel> Inputs
        {
            get { return m_inputs; }
        }

        /// <summary>
        /// Read by CanRemoveInput to keep at least one input.
        /// </summary>
        public int InputCount
        {
            get { return Inputs.Count; }
        }

        private LookupTableInputViewModel m_selectedInput;

        /// <summary>
        /// CreateEntry uses this input for new entries and falls back to the first input when
        /// nothing is selected.
        /// </summary>
        public LookupTableInputViewModel SelectedInput
        {
            get { return m_selectedInput; }
            set { SetProperty<LookupTableInputViewModel>(ref m_selectedInput, value, () => SelectedInput); }
        }

        /// <summary>
        /// The new input goes directly after sibling; if sibling is not in the list, IndexOf
        /// returns -1 and the new input lands at position 0. The test view model receives the same
        /// index so both lists stay aligned.
        /// </summary>
        public void AddInput(LookupTableInputViewModel sibling)
        {
            LookupTableInputViewModel newVm = CreateInput();
            int index = Inputs.IndexOf(sibling) + 1;

            Inputs.Insert(index, newVm);
            m_testViewModel.AddInput(newVm.Name, newVm.Type, index);

            IsDirty = true;
        }

        /// <summary>
        /// Input and output names share one namespace, so an input may not take a name already used
        /// by any output and vice versa.
        /// </summary>
        public bool CanChangeInputName(string from, string to)
        {
            return CanChangeParameterName(from, to);
        }

        public bool CanChangeOutputName(string from, string to)
        {
            return CanChangeParameterName(from, to);
        }

        /// <summary>
        /// The current name is removed once before comparing, so keeping the name or changing only
        /// its case, for example I1 to i1, is allowed, while I1 to o1 fails when an output O1
        /// exists because the comparison ignores case.
        /// </summary>
        private bool CanChangeParameterName(string from, string to)
        {
            List<string> names = GetAllParameterNames().ToList();
            names.Remove(from);
            return !names.Any(n => n.Equals(to, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Inputs come first, then outputs; the result is a lazy query, so each enumeration sees
        /// the collections as they are at that moment.
        /// </summary>
        internal IEnumerable<string> GetAllParameterNames()
        {
            return Inputs.Select(i => i.Name).Concat(Outputs.Select(o => o.Name));
        }

        /// <summary>
        /// Copying null empties the clipboard, so an entry copied under the old parameter name can
        /// no longer be pasted after the rename.
        /// </summary>
        public void InputNameChanged(string oldName, string newName)
        {
            m_testViewModel.ChangeInputName(oldName, newName);
            foreach (LookupEntryViewModel entry in Entries)
            {
                entry.ChangeName(oldName, newName);
            }
            m_clipboard.Copy(null);
            IsDirty = true;
        }

        /// <summary>
        /// Each top-level entry is asked to adjust its comparison thresholds to the input's new
        /// type, and the clipboard is emptied for the same reason as on a rename.
        /// </summary>
        public void InputTypeChanged(LookupTableInputViewModel viewModel)
        {
            m_testViewModel.ChangeInputType(viewModel.Name, viewModel.Type);
            foreach (LookupEntryViewModel entry in Entries)
            {
                entry.UpdateOperatorThresholds(viewModel);
            }
            m_clipboard.Copy(null);
            IsDirty = true;
        }

        /// <summary>
        /// At least one input must always remain; CreateEntry depends on Inputs having a first
        /// element.
        /// </summary>
        public bool CanRemoveInput()
        {
            return InputCount > 1;
        }

        public void RemoveInput(LookupTableInputViewModel viewModel)
        {
            RemoveInput(viewModel, false);
        }

        /// <summary>
        /// Does nothing while only one input is left. Without skipPrompt the user must answer Yes;
        /// No or Cancel leave everything unchanged. Entries tied to the input are removed before
        /// the input itself, and rows are renumbered afterwards because entries may have vanished.
        /// </summary>
        internal void RemoveInput(LookupTableInputViewModel viewModel, bool skipPrompt)
        {
            if (!CanRemoveInput())
            {
                return;
            }
            string parameterName = viewModel.Name;
            if (skipPrompt || ProceedWithParameterRemoval(parameterName))
            {
                m_testViewModel.RemoveInput(parameterName);

                RemoveAssociatedEntries(viewModel);

                Inputs.Remove(viewModel);
                AssignRowNumbers();
                m_clipboard.Copy(null);
                IsDirty = true;
            }
        }

        /// <summary>
        /// Each top-level entry decides for itself whether it depends on the input being removed.
        /// </summary>
        private void RemoveAssociatedEntries(LookupTableInputViewModel input)
        {
            foreach (LookupEntryViewModel entry in Entries)
            {
                entry.RemoveFromParentIfNecessary(input);
            }
        }

        #region Outputs
        /// <summary>
        /// Ignored once MaxOutputs is reached. The new output is inserted after viewModel, and
        /// every entry and the grid get a new slot at the same index. Example: with O1 and O2,
        /// adding after O1 gives index 1, the new column goes to grid position 4, and O2's column
        /// moves to 5 and is rebuilt for output index 2.
        /// </summary>
        public void AddOutput(LookupTableOutputViewModel viewModel)
        {
            if (!CanAddOutput)
            {
                return;
            }

            LookupTableOutputViewModel newVm = CreateOutput();
            int index = Outputs.IndexOf(viewModel) + 1;

            Outputs.Insert(index, newVm);
            m_testViewModel.AddOutput(newVm.Name, index);
            UpdateCanAddStatusOfOutputs();

            foreach (LookupEntryViewModel entry in Entries)
            {
                entry.AddOutput(index);
            }

            InsertGridOutputColumn(index);
            m_clipboard.Copy(null);
            IsDirty = true;
        }

        internal bool CanAddOutput
        {
            get { return Outputs.Count < MaxOutputs; }
        }

        /// <summary>
        /// Enables or disables the add button on every output at once, since they all share one
        /// limit.
        /// </summary>
        private void UpdateCanAddStatusOfOutputs()
        {
            bool value = CanAddOutput;
            foreach (LookupTableOutputViewModel output in Outputs)
            {
                output.SetCanAddParameter(value);
            }
        }

        /// <summary>
        /// Called after the rename, so it looks for the output that now carries newName and records
        /// its position to know which grid column header to rebuild.
        /// </summary>
        public void OutputNameChanged(string oldName, string newName)
        {
            int index = -1;

            Outputs.SkipWhile((o, i) =>
            {
                bool isMatch = o.Name == newName;
                if (isMatch)
                {
                    index = i;
                }
                return !isMatch;
            }).First();

            if (index > -1)
            {
                m_testViewModel.ChangeOutputName(oldName, newName);
                UpdateGridColumn(index);
                IsDirty = true;
            }
        }

        /// <summary>
        /// The position of the output in Outputs is also its slot inside every entry's output
        /// values, so that index is used to convert the stored values through the whole tree.
        /// </summary>
        public void OutputTypeChanged(LookupTableOutputViewModel viewModel)
        {
            int index = Outputs.IndexOf(viewModel);
            UpdateEntryOutputValues(m_root.Children, index, viewModel.Type);
            m_clipboard.Copy(null);
            IsDirty = true;
        }

        /// <summary>
        /// Depth-first walk that converts the given slot in each entry and then in all its
        /// descendants.
        /// </summary>
        private void UpdateEntryOutputValues(IEnumerable<LookupEntryViewModel> viewModels, int index, Type to)
        {
            foreach (LookupEntryViewModel viewModel in viewModels)
            {
                viewModel.ChangeOutputType(index, to);
                UpdateEntryOutputValues(viewModel.Children, index, to);
            }
        }

        /// <summary>
        /// At least one output must always remain.
        /// </summary>
        public bool CanRemoveOutput()
        {
            return OutputCount > 1;
        }

        public void RemoveOutput(LookupTableOutputViewModel viewModel)
        {
            RemoveOutput(viewModel, false);
        }

        /// <summary>
        /// Does nothing while only one output is left, and asks for confirmation unless skipPrompt
        /// is set. The index is taken before removal and is used to drop the same slot from every
        /// entry and the same grid column; later columns are then rebuilt for their new positions.
        /// </summary>
        internal void RemoveOutput(LookupTableOutputViewModel viewModel, bool skipPrompt)
        {
            if (!CanRemoveOutput())
            {
                return;
            }
            string parameterName = viewModel.Name;
            if (skipPrompt || ProceedWithParameterRemoval(parameterName))
            {
                m_testViewModel.RemoveOutput(parameterName);

                int index = Outputs.IndexOf(viewModel);
                Outputs.RemoveAt(index);
                UpdateCanAddStatusOfOutputs();

                foreach (LookupEntryViewModel entry in Entries)
                {
                    entry.RemoveOutput(index);
                }

                RemoveGridColumn(index);
                m_clipboard.Copy(null);
                IsDirty = true;
            }
        }

        /// <summary>
        /// The answer comes back through a callback; if it has not run by the time Show returns,
        /// result is still None and the removal is declined. Only Yes lets it proceed.
        /// </summary>
        private bool ProceedWithParameterRemoval(string parameterName)
        {
            string caption = TextResources.UIApplicationName;
            string text = string.Format(TextResources.MessageBox_Text_DeleteLookupTableParameter,
                                        parameterName);
            MessageBoxResult result = MessageBoxResult.None;
            m_helper.Show("MessageBox_Question_YesNoCancel", caption, text, r => result = r);

            return result == MessageBoxResult.Yes;
        }

        private ObservableCollection<LookupTableOutputViewModel> m_outputs
            = new ObservableCollection<LookupTableOutputViewModel>();

        public ObservableCollection<LookupTableOutputViewModel> Outputs
        {
            get { return m_outputs; }
        }

        public int OutputCount
        {
            get { return Outputs.Count; }
        }
        #endregion

        #region Types
        /// <summary>
        /// The selector closes the marker generic chosen by the user; its argument is the real
        /// parameter type, so selecting InputParameterType&lt;int&gt; yields int. A null return
        /// from the selector gives null.
        /// </summary>
        public Type SelectInputParameterType()
        {
            Type genericType = m_typeSelector.SelectType(typeof(InputParameterType<>), new FixedGenericParameterInfo[0]);
            return GetFirstGenericArgument(genericType);
        }

        public Type SelectOutputParameterType()
        {
            Type genericType = m_typeSelector.SelectType(typeof(OutputParameterType<>), new FixedGenericParameterInfo[0]);
            return GetFirstGenericArgument(genericType);
        }

        /// <summary>
        /// Marker type offered to the type selector; its attributes restrict and describe T, and
        /// the IComparable&lt;T&gt; constraint limits inputs to comparable types, which
        /// CheckValidParameterType also demands when a file is loaded.
        /// </summary>
        [PrimitiveValueTypeGenericParameterConstraints("T")]
        [GenericParameter("T", typeof(TextResources), "GPD_InputParameterType_T")]
        // Not to be confused with System.Collections.Generic.IComparer<T>!
        internal sealed class InputParameterType<T> where T : IComparable<T>
        {
        }

        /// <summary>
        /// Marker for output types; unlike the input marker it carries no IComparable&lt;T&gt;
        /// constraint.
        /// </summary>
        [GenericParameter("T", typeof(TextResources), "GPD_OutputParameterType_T")]
        [PrimitiveValueTypeGenericParameterConstraints("T")]
        internal sealed class OutputParameterType<T>
        {
        }

        private static Type GetFirstGenericArgument(Type genericType)
        {
            return genericType == null ? null : genericType.GetGenericArguments().First();
        }
        #endregion

        #region Entries
        /// <summary>
        /// Choices for an entry's first and second operator as pairs of display text and operator.
        /// </summary>
        public Tuple<string, OperatorType>[] EntryOperator1Domain { get; private set; }
        public Tuple<string, OperatorType>[] EntryOperator2Domain { get; private set; }

        /// <summary>
        /// Only greater-than operators can open a range; together with the second domain this
        /// allows conditions like value &gt;= 1 and value &lt; 5.
        /// </summary>
        public bool IsAllowedAsFirstRangeOperator(Tuple<string, OperatorType> op)
        {
            return op.Item2 == OperatorType.GreaterThanOrEqual || op.Item2 == OperatorType.GreaterThan;
        }

        /// <summary>
        /// The first domain lists all six comparisons; the second starts with a None item with no
        /// text, making the second operator optional, followed by the same less-than tuple
        /// instances used in the first.
        /// </summary>
        private void SetEntryOperatorDomains()
        {
            Tuple<string, OperatorType> lt = new Tuple<string,OperatorType>(TextResources.Name_LessThan, OperatorType.LessThan);
            Tuple<string, OperatorType> le = new Tuple<string,OperatorType>(TextResources.Name_LessThanOrEqual, OperatorType.LessThanOrEqual);
            EntryOperator1Domain = new Tuple<string, OperatorType>[]
            {
                lt, le, 
                new Tuple<string,OperatorType>(TextResources.Name_Equal, OperatorType.Equal),
                new Tuple<string,OperatorType>(TextResources.Name_NotEqual, OperatorType.NotEqual),
                new Tuple<string,OperatorType>(TextResources.Name_GreaterThanOrEqual, OperatorType.GreaterThanOrEqual),
                new Tuple<string,OperatorType>(TextResources.Name_GreaterThan, OperatorType.GreaterThan)
            };
            EntryOperator2Domain = new Tuple<string, OperatorType>[]
            {
                new Tuple<string, OperatorType>(null, OperatorType.None),
                lt, le
            };
        }

        /// <summary>
        /// Hidden root whose children are the top-level entries; it is created expanded so
        /// GetLastVisibleEntry descends into its children.
        /// </summary>
        private LookupEntryViewModel m_root = new LookupEntryViewModel()
        {
            IsExpanded = true
        };

        /// <summary>
        /// Exposes the root's child collection itself, so adding to or clearing it changes the tree
        /// directly.
        /// </summary>
        public ICollection<LookupEntryViewModel> Entries
        {
            get { return m_root.Children; }
        }

        /// <summary>
        /// Called from the IsDirty setter, so every change to the dirty flag also refreshes
        /// IsEmpty.
        /// </summary>
        private void UpdateIsEmpty()
        {
            IsEmpty = Entries.Count == 0;
        }

        private bool m_isEmpty;

        public bool IsEmpty
        {
            get { return m_isEmpty; }
            private set { SetProperty<bool>(ref m_isEmpty, value, () => IsEmpty); }
        }

        /// <summary>
        /// Numbers rows in tree order starting at 1; the counter is passed by reference so each
        /// entry can number its descendants and leave the next free number. If the first entry has
        /// two descendants numbered 2 and 3, the next top-level entry gets 4.
        /// </summary>
        private void AssignRowNumbers()
        {
            int rowNumber = 1;

            foreach (LookupEntryViewModel entry in Entries)
            {
                entry.RowNumber = rowNumber++;
                entry.AssignRowNumbers(ref rowNumber);
            }
        }

        /// <summary>
        /// Set by the tree's selection-changed command and cleared by the test command when a
        /// matched row cannot be found.
        /// </summary>
        public LookupEntryViewModel SelectedEntry { get; private set; }

        public ICommand SelectedItemChangedCommand { get; private set; }

        /// <summary>
        /// Any command parameter that is not an entry leaves SelectedEntry null.
        /// </summary>
        private void SetSelectedItem(EventToCommandArgs args)
        {
            SelectedEntry = args.CommandParameter as LookupEntryViewModel;
        }

        public CommandBindingCollection BindingCollection { get; private set; }

        /// <summary>
        /// Routes the standard Cut, Copy, Paste and Delete commands to the entry tree so keyboard
        /// shortcuts and menus work without custom commands.
        /// </summary>
        private void CreateBindingCollection()
        {
            CommandBindingCollection collection = new CommandBindingCollection();

            collection.Add(new CommandBinding(
                ApplicationCommands.Cut,
                CutSelectedEntry,
                CanCutSelectedEntry));

            collection.Add(new CommandBinding(
                ApplicationCommands.Copy,
                CopySelectedEntry,
                CanCopySelectedEntry));

            collection.Add(new CommandBinding(
                ApplicationCommands.Paste,
                PasteLookupEntry,
                CanPasteLookupEntry));

            collection.Add(new CommandBinding(
                ApplicationCommands.Delete,
                DeleteSelectedEntry,
                CanDeleteSelectedEntry));

            BindingCollection = collection;
        }

        private void CanCutSelectedEntry(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanCutSelectedEntry();
        }

        internal bool CanCutSelectedEntry()
        {
            return SelectedEntry != null;
        }

        private void CutSelectedEntry(object sender, ExecutedRoutedEventArgs args)
        {
            CutSelectedEntry();
        }

        /// <summary>
        /// Cut is delete followed by copy, so the removed entry, not a duplicate, goes to the
        /// clipboard; with no selection nothing happens.
        /// </summary>
        internal void CutSelectedEntry()
        {
            LookupEntryViewModel entry = DeleteSelectedEntry();
            if (entry != null)
            {
                m_clipboard.Copy(entry);
            }
        }

        private void CanCopySelectedEntry(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanCopySelectedEntry();
        }

        internal bool CanCopySelectedEntry()
        {
            return SelectedEntry != null;
        }

        private void CopySelectedEntry(object sender, ExecutedRoutedEventArgs args)
        {
            CopySelectedEntry();
        }

        internal void CopySelectedEntry()
        {
            LookupEntryViewModel entry = SelectedEntry;
            if (entry != null)
            {
                m_clipboard.Copy(entry);
            }
        }

        private void CanPasteLookupEntry(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanPasteLookupEntry();
        }

        /// <summary>
        /// The clipboard decides whether it holds something of the entry type.
        /// </summary>
        internal bool CanPasteLookupEntry()
        {
            return m_clipboard.CanPaste<LookupEntryViewModel>();
        }

        private void PasteLookupEntry(object sender, ExecutedRoutedEventArgs e)
        {
            PasteLookupEntry();
        }

        /// <summary>
        /// With no selection the pasted node is appended at top level; otherwise it is inserted
        /// directly after the selected entry under that entry's parent. The pasted node becomes the
        /// selection in both cases.
        /// </summary>
        internal void PasteLookupEntry()
        {
            LookupEntryViewModel node = m_clipboard.Paste<LookupEntryViewModel>();
            if (node != null)
            {
                LookupEntryViewModel selected = SelectedEntry;
                if (selected == null)
                {
                    node.SetParent(m_root);
                    Entries.Add(node);
                    AssignRowNumbers();
                    IsDirty = true;
                    UpdateIsEmpty();
                }
                else
                {
                    // For a top-level entry the parent is the hidden root, so the node ends up
                    // among the top-level entries.
                    node.SetParent(selected.Parent as LookupEntryViewModel);
                    AddLookupEntry(node, selected);
                }
                node.IsSelected = true;
            }
        }

        private void CanDeleteSelectedEntry(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = SelectedEntry != null;
        }

        private void DeleteSelectedEntry(object sender, ExecutedRoutedEventArgs args)
        {
            DeleteSelectedEntry();
        }

        /// <summary>
        /// The entry that should take the selection is found before Remove, while the deleted entry
        /// is still linked into the tree. If nothing follows it, the last visible entry is used;
        /// when the tree is empty that is the hidden root. Returns the removed entry, or null when
        /// nothing was selected.
        /// </summary>
        internal LookupEntryViewModel DeleteSelectedEntry()
        {
            LookupEntryViewModel entry = SelectedEntry;
            if (entry != null)
            {
                LookupEntryViewModel nextOrParentSibling = GetNextSiblingOrParentSibling(entry);
                entry.Remove();
                AssignRowNumbers();
                OnFocusRequested();
                IsDirty = true;

                if (nextOrParentSibling == null)
                {
                    nextOrParentSibling = GetLastVisibleEntry(m_root);
                }

                if (nextOrParentSibling != null)
                {
                    nextOrParentSibling.IsSelected = true;
                }
            }

            return entry;
        }

        /// <summary>
        /// Raised with a null second argument after deletes and after adding an entry through the
        /// command.
        /// </summary>
        public event Action<IFocusService, string> FocusRequested;

        private void OnFocusRequested()
        {
            Action<IFocusService, string> handler = FocusRequested;
            if (handler != null)
            {
                handler(this, null);
            }
        }

        /// <summary>
        /// All services except the mediator are checked for null before any state is touched.
        /// </summary>
        public LookupTableViewModel(IMediator mediator,
                                    ITypeSelector typeSelector,
                                    IMessageBoxHelper helper,
                                    IPersistentFileSelector fileSelector,
                                    ILookupTableStore store,
                                    IDirectoryCoordinator coordinator,
                                    IDirtyMonitorCollection collection,
                                    ILongOperationService service,
                                    IClipboard clipboard)
            : base(mediator)
        {
            ArgumentValidator.CheckForNullReference(typeSelector, "typeSelector");
            ArgumentValidator.CheckForNullReference(helper, "helper");
            ArgumentValidator.CheckForNullReference(fileSelector, "fileSelector");
            ArgumentValidator.CheckForNullReference(store, "store");
            ArgumentValidator.CheckForNullReference(coordinator, "coordinator");
            ArgumentValidator.CheckForNullReference(collection, "collection");
            ArgumentValidator.CheckForNullReference(service, "service");
            ArgumentValidator.CheckForNullReference(clipboard, "clipboard");

            m_typeSelector = typeSelector;
            m_helper = helper;
            m_fileSelector = fileSelector;
            m_store = store;
            m_coordinator = coordinator;
            m_service = service;
            m_clipboard = clipboard;

            // Registering lets the shared collection track this editor's dirty state.
            collection.Register(this);
            // Must come before the Name assignment, whose setter writes IsDirty through this
            // handler; m_coordinator must already be set because the same setter calls
            // UpdateFileName.
            m_dirtyHandler = new DirtyHandler(helper, Save);
            Name = GetNextNewLookupTableName();
            Title = TextResources.Title_LookupTableEditor;

            CreateDefaultInputAndOutput();
            SetEntryOperatorDomains();
            CreateCommands();
            CreateBindingCollection();
            AssignRowNumbers();
            // Reset last because setting Name and creating the defaults mark the table dirty along
            // the way.
            IsDirty = false;
        }

        /// <summary>
        /// Commands are created once; each delegates to a private method further down.
        /// </summary>
        private void CreateCommands()
        {
            SelectedItemChangedCommand = new SimpleCommand<object, EventToCommandArgs>(SetSelectedItem);
            ToggleEditModeCommand = new RelayCommand(ExecuteToggleEditModeCommand);
            ExitEditModeCommand = new RelayCommand(ExecuteExitEditModeCommand);
            TestCommand = new RelayCommand(ExecuteTestCommand);
            AddLookupEntryCommand = new RelayCommand(ExecuteAddLookupEntryCommand);
        }

        /// <summary>
        /// The test view model is told about the output before it is added, so Outputs.Count is
        /// exactly the position it will take.
        /// </summary>
        private void CreateDefaultInputAndOutput()
        {
            CreateDefaultInput();
            LookupTableOutputViewModel output = CreateOutput();
            m_testViewModel.AddOutput(output.Name, Outputs.Count);
            Outputs.Add(output);
        }

        /// <summary>
        /// The default input starts selected, so new entries use it until another input is chosen.
        /// </summary>
        private void CreateDefaultInput()
        {
            LookupTableInputViewModel input = CreateInput();
            input.IsSelected = true;
            m_testViewModel.AddInput(input.Name, input.Type, Inputs.Count);
            Inputs.Add(input);
        }

        /// <summary>
        /// New inputs always start as double.
        /// </summary>
        private LookupTableInputViewModel CreateInput()
        {
            string name = GetNextUniqueInputName();
            return new LookupTableInputViewModel(this, name, typeof(Double));
        }

        /// <summary>
        /// New outputs are double and copy the table's current HasDefaultValue, with the type's
        /// default value in string form as their default text.
        /// </summary>
        private LookupTableOutputViewModel CreateOutput()
        {
            string name = GetNextUniqueOutputName();
            Type type = typeof(double);

            return new LookupTableOutputViewModel(this, name, type)
            {
                HasDefaultValue = HasDefaultValue,
                DefaultValue = type.GetDefaultValue().ToString()
            };
        }

        /// <summary>
        /// Restarting the counter when the list is empty keeps numbering compact after Empty clears
        /// everything.
        /// </summary>
        private string GetNextUniqueInputName()
        {
            if (!Inputs.Any())
            {
                m_inputIndex = 0;
            }
            return GetNextUniqueParameterName("I", ref m_inputIndex);
        }

        private string GetNextUniqueOutputName()
        {
            if (!Outputs.Any())
            {
                m_outputIndex = 0;
            }
            return GetNextUniqueParameterName("O", ref m_outputIndex);
        }

        /// <summary>
        /// Keeps drawing names until one is free in both lists, ignoring case. If an output was
        /// renamed to I2 while the counter is at 1, the next input skips I2 and becomes I3. The
        /// counter keeps its last value, so names are not reused later.
        /// </summary>
        private string GetNextUniqueParameterName(string prefix, ref int index)
        {
            IEnumerable<string> parameterNames = GetAllParameterNames();
            string name = CreateName(prefix, ref index);

            // whilst it isn't unique - get another
            while (parameterNames.Any(n => n.Equals(name, StringComparison.OrdinalIgnoreCase)))
            {
                name = CreateName(prefix, ref index);
            }

            return name;
        }

        /// <summary>
        /// Pre-increments, so a counter at 0 produces the prefix followed by 1.
        /// </summary>
        private string CreateName(string prefix, ref int index)
        {
            return string.Format("{0}{1}", prefix, ++index);
        }

        /// <summary>
        /// Subscriptions go straight to the dirty handler, which raises the event.
        /// </summary>
        public event EventHandler<EventArgs<bool>> IsDirtyChanged
        {
            add { m_dirtyHandler.IsDirtyChanged += value; }
            remove { m_dirtyHandler.IsDirtyChanged -= value; }
        }

        public LookupTableTestViewModel TestViewModel
        {
            get { return m_testViewModel; }
        }

        private ObservableCollection<IGridViewColumnDescriptor> m_columnSource;

        /// <summary>
        /// Built lazily; Empty drops it, so the next read rebuilds it from the current outputs, and
        /// ClearInternal and LoadMetadata raise PropertyChanged so the view reads it again.
        /// </summary>
        public ObservableCollection<IGridViewColumnDescriptor> ColumnSource
        {
            get { return m_columnSource ?? (m_columnSource = CreateColumnSource()); }
        }

        /// <summary>
        /// Three fixed columns come first, Row, Description and the default-value flag, followed by
        /// one column per output in output order.
        /// </summary>
        private ObservableCollection<IGridViewColumnDescriptor> CreateColumnSource()
        {
            var source = new ObservableCollection<IGridViewColumnDescriptor>();

            source.Add(new GridViewColumnDescriptor()
            {
                Header = TextResources.ColHeader_Row,
                CellTemplateName = "LookupEntryRowNumberTemplate",
                Width = 50D
            });

            source.Add(new GridViewColumnDescriptor()
            {
                Header = TextResources.ColHeader_Description,
                CellTemplateName = "LookupEntryNodeTemplate",
                Width = 450D
            });

            source.Add(new GridViewColumnDescriptor()
            {
                Header = TextResources.ColHeader_ReturnsValue,
                CellTemplateName = "HasDefaultValueTemplate",
                Width = 100D
            });

            for (int i = 0; i < OutputCount; ++i)
            {
                source.Add(CreateNewOutputColumnDescriptor(Outputs[i].Name, i));
            }

            return source;
        }

        /// <summary>
        /// The cell template name carries the output's position, so output 0 uses
        /// OutputValue0Template and so on.
        /// </summary>
        private static GridViewColumnDescriptor CreateNewOutputColumnDescriptor(string header, int index)
        {
            return new GridViewColumnDescriptor()
            {
                Header = header,
                CellTemplateName = string.Format("OutputValue{0}Template", index),
                Width = 100D
            };
        }

        /// <summary>
        /// After inserting, every later output has shifted one place, so its column is rebuilt to
        /// point at the template for its new index.
        /// </summary>
        private void InsertGridOutputColumn(int index)
        {
            GridViewColumnDescriptor viewModel = CreateNewOutputColumnDescriptor(Outputs[index].Name, index);
            int columnIndex = ConvertToColumnIndex(index);
            ColumnSource.Insert(columnIndex, viewModel);

            for (int i = index + 1; i < OutputCount; ++i)
            {
                UpdateGridColumn(i);
            }
        }

        /// <summary>
        /// Replaces the descriptor rather than editing it, so the collection raises a change the
        /// grid reacts to.
        /// </summary>
        private void UpdateGridColumn(int outputIndex)
        {
            GridViewColumnDescriptor viewModel = CreateNewOutputColumnDescriptor(Outputs[outputIndex].Name, outputIndex);
            viewModel.Header = Outputs[outputIndex].Name;
            int index = ConvertToColumnIndex(outputIndex);
            ColumnSource[index] = viewModel;
        }

        /// <summary>
        /// Outputs has already been shortened, so outputs from outputIndex onward are the shifted
        /// ones whose columns must be rebuilt for their new positions.
        /// </summary>
        private void RemoveGridColumn(int outputIndex)
        {
            int index = ConvertToColumnIndex(outputIndex);
            ColumnSource.RemoveAt(index);

            for (int i = outputIndex; i < OutputCount; ++i)
            {
                UpdateGridColumn(i);
            }
        }

        /// <summary>
        /// Output 0 maps to grid column 3, after the Row, Description and default-value columns.
        /// </summary>
        private static int ConvertToColumnIndex(int outputIndex)
        {
            const int NumberOfZeroBasedColumnsBeforeFirstOutputColumn = 3;
            return outputIndex + NumberOfZeroBasedColumnsBeforeFirstOutputColumn;
        }

        public ICommand ToggleEditModeCommand { get; private set; }

        /// <summary>
        /// Works like pressing Enter: leaving edit mode on an entry moves to the next visible entry
        /// and starts editing it. When no entry follows, a new one is created after the current
        /// selection, under the same parent.
        /// </summary>
        private void ExecuteToggleEditModeCommand(object param)
        {
            LookupEntryViewModel se = SelectedEntry;
            if (se != null)
            {
                se.IsEditing = !se.IsEditing;
                if (!se.IsEditing)
                {
                    LookupEntryViewModel next = GetNextVisibleEntry(se) ?? AddLookupEntryInternal();
                    next.IsSelected = true;
                    next.IsEditing = true;
                }
            }
        }

        /// <summary>
        /// Next entry in visible tree order: the first child of an expanded entry, otherwise the
        /// next sibling of the entry or of its nearest ancestor that has one.
        /// </summary>
        private LookupEntryViewModel GetNextVisibleEntry(LookupEntryViewModel se)
        {
            LookupEntryViewModel next;

            if (se.IsExpanded && se.HasChildren)
            {
                next = se.GetFirstChild();
            }
            else
            {
                next = GetNextSiblingOrParentSibling(se);
            }
            return next;
        }

        /// <summary>
        /// Climbs through the ancestors until one has a following sibling, and returns null when
        /// the entry is last in tree order.
        /// </summary>
        private LookupEntryViewModel GetNextSiblingOrParentSibling(LookupEntryViewModel se)
        {
            LookupEntryViewModel sibling = se.GetNextSibling();

            if (sibling == null)
            {
                for (LookupEntryViewModel parent = se.Parent as LookupEntryViewModel;
                     parent != null;
                     parent = parent.Parent as LookupEntryViewModel)
                {
                    sibling = parent.GetNextSibling();
                    if (sibling != null)
                    {
                        break;
                    }
                }
            }
            return sibling;
        }

        /// <summary>
        /// Follows the last child of each expanded entry down to a leaf or a collapsed entry; for a
        /// collapsed or childless start it returns the start itself.
        /// </summary>
        private LookupEntryViewModel GetLastVisibleEntry(LookupEntryViewModel parent)
        {
            if (parent.IsExpanded && parent.HasChildren)
            {
                return GetLastVisibleEntry(parent.Children.Last());
            }
            return parent;
        }

        public ICommand ExitEditModeCommand { get; private set; }

        /// <summary>
        /// Cancels editing: the entry restores its cached state before edit mode is switched off.
        /// </summary>
        private void ExecuteExitEditModeCommand(object param)
        {
            LookupEntryViewModel se = SelectedEntry;
            if (se != null)
            {
                se.RestoreCachedState();
                se.IsEditing = false;
            }
        }

        /// <summary>
        /// The property grid edits a single adapter, created on first request and reused
        /// afterwards.
        /// </summary>
        public override object[] GetSelectedObjects()
        {
            if (m_selectedObject == null)
            {
                m_selectedObject = new LookupTableEditor(this);
            }
            return new[] { m_selectedObject };
        }

        private LookupTableEditor m_selectedObject;

        /// <summary>
        /// Property-grid adapter; its setters go through the editor's own properties, so whitespace
        /// names are ignored and changes mark the table dirty just as other edits do.
        /// </summary>
        private sealed class LookupTableEditor
        {
            LookupTableViewModel m_viewModel;

            public LookupTableEditor(LookupTableViewModel viewModel)
            {
                m_viewModel = viewModel;
            }

            [LocalizedDescription(typeof(TextResources), "LD_LookupTableEditor_TableName")]
            public string TableName
            {
                get { return m_viewModel.Name; }
                set { m_viewModel.Name = value; }   
            }

            [LocalizedDescription(typeof(TextResources), "LD_LookupTableEditor_HasDefaultValue")]
            public bool HasDefaultValue
            {
                get { return m_viewModel.HasDefaultValue; }
                set { m_viewModel.HasDefaultValue = value; }
            }
        }

        public bool Save()
        {
            return PerformSaveOperation((s, m) => s.Save(m));
        }

        public bool SaveAs()
        {
            return PerformSaveOperation((s, m) => s.SaveAs(m));
        }

        /// <summary>
        /// On success the file name is refreshed from the coordinator's current path and the table
        /// becomes clean; on failure the dirty flag is left as it was.
        /// </summary>
        private bool PerformSaveOperation(Func<ILookupTableStore,LookupTableMetadata,bool> storeFunc)
        {
            LookupTableMetadata metadata = CreateMetadata();

            bool result = storeFunc(m_store, metadata);
            if (result)
            {
                UpdateFileName();
                IsDirty = false;
            }

            return result;
        }

        /// <summary>
        /// Order matters: types are numbered first so outputs can refer to them, and outputs before
        /// default values and entries because both look up output ids by name. An entry naming a
        /// type or output that is not in these dictionaries makes the lookup throw.
        /// </summary>
        private LookupTableMetadata CreateMetadata()
        {
            var typeIds = new Dictionary<Type, int>();
            var outputIds = new Dictionary<string, int>();
            var metadata = new LookupTableMetadata()
            {
                Name = Name
            };

            AddTypes(metadata.Types, typeIds);
            AddTableOutputs(metadata.TableOutputs, typeIds, outputIds);
            AddOutputParameters(metadata.DefaultValues, outputIds);

            foreach (LookupEntryViewModel vm in Entries)
            {
                LookupEntryMetadata entry = vm.CreateMetadata(s => outputIds[s], t => typeIds[t]);
                metadata.LookupEntries.Add(entry);
            }

            return metadata;
        }

        /// <summary>
        /// Ids start at 1 and follow first appearance across inputs and then outputs; types already
        /// seen are skipped. Inputs double and int with a double output give double = 1 and int =
        /// 2.
        /// </summary>
        private void AddTypes(List<TypeMetadata> list, Dictionary<Type, int> typeIds)
        {
            int typeId = 0;
            var typesAdded = new HashSet<Type>();

            foreach (LookupTableParameterViewModel viewModel in Inputs.Cast<LookupTableParameterViewModel>().Concat(Outputs))
            {
                if (typesAdded.Add(viewModel.Type))
                {
                    list.Add(new TypeMetadata()
                    {
                        Id = ++typeId,
                        TypeName = viewModel.Type.FullName
                    });
                    typeIds[viewModel.Type] = typeId;
                }
            }
        }

        /// <summary>
        /// Outputs get ids 1, 2, 3 in list order, keyed by name, which is unique because renames
        /// are checked against all parameter names.
        /// </summary>
        private void AddTableOutputs(List<TableOutput> list, 
                                     Dictionary<Type,int> typeIds, 
                                     Dictionary<string,int> outputIds)
        {
            int outputId = 0;

            foreach (LookupTableOutputViewModel viewModel in Outputs)
            {
                list.Add(new TableOutput()
                {
                    Id = ++outputId,
                    TypeId = typeIds[viewModel.Type],
                    Name = viewModel.Name
                });
                outputIds[viewModel.Name] = outputId;
            }
        }

        /// <summary>
        /// Written only when default values are on, one per output in output order; LoadMetadata
        /// pairs them with table outputs by that same position.
        /// </summary>
        private void AddOutputParameters(List<LookupOutputParameter> list, Dictionary<string, int> outputIds)
        {
            if (HasDefaultValue)
            {
                foreach (LookupTableOutputViewModel viewModel in Outputs)
                {
                    list.Add(new LookupOutputParameter()
                    {
                        TableOutputId = outputIds[viewModel.Name],
                        Value = viewModel.DefaultValue
                    });
                }
            }
        }

        /// <summary>
        /// Unsaved changes must be saved or discarded first, and cancelling that prompt aborts the
        /// open. A null path means the file dialog was cancelled; a null load result shows a
        /// warning and leaves the editor untouched.
        /// </summary>
        public void OpenLookupTable()
        {
            if (IsDirty && !CanClose())
            {
                return;
            }

            string path = m_fileSelector.SelectFile(TextResources.LookupTableMetadataFileSelectorDialog_Filter,
                                                    LookupTableMetadataJsonConverter.FileExtension);
            if (path != null)
            {
                LookupTableMetadata metadata = m_store.Load(path);
                if (metadata == null)
                {
                    ShowMetadataLoadFailureMessage();
                    return;
                }
                LoadMetadata(metadata);
            }
        }

        private void ShowMetadataLoadFailureMessage()
        {
            string caption = TextResources.UIApplicationName;
            string text = TextResources.MessageBox_Text_FailedToLoadLookupTableMetadata;
            m_helper.Show("MessageBox_Warning_Ok", caption, text);
        }

        private void ShowMetadataDefinesTooManyOutputsMessage()
        {
            string caption = TextResources.UIApplicationName;
            string text = TextResources.MessageBox_Text_LookupTableMetadataDefinesTooManyOutputs;
            m_helper.Show("MessageBox_Warning_Ok", caption, text);
        }

        public ICommand AddLookupEntryCommand { get; private set; }

        /// <summary>
        /// Focus is requested only from the command, not from the public AddLookupEntry.
        /// </summary>
        private void ExecuteAddLookupEntryCommand(object param)
        {
            AddLookupEntry();
            OnFocusRequested();
        }

        public void AddLookupEntry()
        {
            AddLookupEntryInternal();
        }

        /// <summary>
        /// The new entry becomes a sibling of the selection, or a top-level entry when nothing is
        /// selected, and is returned so edit-mode navigation can select it.
        /// </summary>
        private LookupEntryViewModel AddLookupEntryInternal()
        {
            LookupEntryViewModel entry;
            LookupEntryViewModel selected = SelectedEntry;

            if (selected == null)
            {
                entry = CreateEntry(m_root);
            }
            else
            {
                LookupEntryViewModel parent = (LookupEntryViewModel)selected.Parent;
                entry = CreateEntry(parent);
            }

            AddLookupEntry(entry, selected);

            return entry;
        }

        /// <summary>
        /// The new entry goes directly after the selected one when the parent's children support
        /// indexed insertion, otherwise at the end; for a top-level selection the parent is the
        /// hidden root.
        /// </summary>
        private void AddLookupEntry(LookupEntryViewModel vm, LookupEntryViewModel selectedEntry)
        {
            if (selectedEntry == null)
            {
                Entries.Add(vm);
            }
            else
            {
                LookupEntryViewModel parent = (LookupEntryViewModel)selectedEntry.Parent;
                IList<LookupEntryViewModel> siblings
                    = parent.Children as IList<LookupEntryViewModel>;
                if (siblings == null)
                {
                    parent.Children.Add(vm);
                }
                else
                {
                    int index = siblings.IndexOf(selectedEntry);
                    siblings.Insert(index + 1, vm);
                }
            }

            AssignRowNumbers();
            IsDirty = true;
        }

        /// <summary>
        /// Entries test the selected input, falling back to the first, which always exists because
        /// the last input cannot be removed. The entry starts selected.
        /// </summary>
        private LookupEntryViewModel CreateEntry(LookupEntryViewModel parent)
        {
            LookupTableInputViewModel input = SelectedInput ?? Inputs.First();
            LookupEntryViewModel vm = new LookupEntryViewModel(this, input, parent);
            vm.IsSelected = true;
            return vm;
        }

        /// <summary>
        /// Without a selection this is the same as adding a top-level entry; otherwise the child
        /// goes last under the selection, which is expanded so it is visible.
        /// </summary>
        public void AddChildLookupEntry()
        {
            LookupEntryViewModel selected = SelectedEntry;
            if (selected == null)
            {
                AddLookupEntry();
            }
            else
            {
                LookupEntryViewModel child = CreateEntry(selected);
                selected.Children.Add(child);
                AssignRowNumbers();
                selected.IsExpanded = true;
                IsDirty = true;
            }
        }

        /// <summary>
        /// Advance is offered unless the entry is first among its siblings, Defer and Demote unless
        /// it is last, and Promote only when its parent has a parent of its own. A middle child of
        /// a nested entry therefore gets all four.
        /// </summary>
        public NodeMoveOperations SelectedItemMoveOperations
        {
            get
            {
                NodeMoveOperations result = NodeMoveOperations.None;

                LookupEntryViewModel entry = SelectedEntry;
                if (entry != null)
                {
                    TreeViewItemViewModel parent = entry.Parent;
                    if (parent != null)
                    {
                        int parentIndex = parent.GetChildIndex(entry);
                        if (parentIndex > 0)
                        {
                            result = result | NodeMoveOperations.Advance;
                        }
                        if (parentIndex < parent.ChildCount - 1)
                        {
                            result = result | NodeMoveOperations.Defer | NodeMoveOperations.Demote;
                        }
                        if (parent.Parent != null)
                        {
                            result = result | NodeMoveOperations.Promote;
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Runs the move through the long-operation service.
        /// </summary>
        public void MoveSelectedItem(NodeMoveOperations operation)
        {
            m_service.Invoke(() => MoveSelectedItemInternal(operation));
        }

        /// <summary>
        /// Proceeds when at least one requested flag is currently allowed, then applies every
        /// requested flag in the fixed order Advance, Defer, Promote, Demote, and renumbers rows
        /// once at the end.
        /// </summary>
        internal void MoveSelectedItemInternal(NodeMoveOperations operation)
        {
            LookupEntryViewModel entry = SelectedEntry;
            if (entry == null || (SelectedItemMoveOperations & operation) == 0)
            {
                return;
            }

            NodeMoveOperations[] operations = new NodeMoveOperations[]
            {
                NodeMoveOperations.Advance,
                NodeMoveOperations.Defer,
                NodeMoveOperations.Promote,
                NodeMoveOperations.Demote
            };

            foreach (NodeMoveOperations op in operations)
            {
                if ((operation & op) != NodeMoveOperations.None)
                {
                    MoveSelectedItem(entry, op);
                    IsDirty = true;
                }
            }

            AssignRowNumbers();
        }

        private void MoveSelectedItem(LookupEntryViewModel vm, NodeMoveOperations operation)
        {
            switch (operation)
            {
                case NodeMoveOperations.Advance:
                    vm.Advance();
                    break;
                case NodeMoveOperations.Defer:
                    vm.Defer();
                    break;
                case NodeMoveOperations.Promote:
                    vm.Promote();
                    break;
                case NodeMoveOperations.Demote:
                    vm.Demote();
                    break;
            }
        }


        /// <summary>
        /// Marking dirty drops the compiled lookup table, so the next test rebuilds it from the
        /// current state, and resets the test panel's results.
        /// </summary>
        public bool IsDirty
        {
            get { return m_dirtyHandler.IsDirty; }
            internal set
            {
                m_dirtyHandler.IsDirty = value;
                if (value)
                {
                    m_lookupTable = null;
                    m_testViewModel.Neutralise();
                }
                UpdateIsEmpty();
            }
        }

        /// <summary>
        /// The dirty handler decides whether closing may go ahead, using FileName when asking the
        /// user.
        /// </summary>
        public bool CanClose()
        {
            return m_dirtyHandler.CanClose(FileName);
        }

        private bool m_toolbarVisibilityRequested;

        /// <summary>
        /// Only a real change is broadcast; activation sends this editor on all three channels and
        /// deactivation sends null. The toolbars are requested on the first activation only.
        /// </summary>
        public override bool IsActiveDocument
        {
            get { return base.IsActiveDocument; }
            set
            {
                bool wasValue = base.IsActiveDocument;
                base.IsActiveDocument = value;
                if (base.IsActiveDocument != wasValue)
                {
                    LookupTableViewModel activeEditor = value ? this : null;

                    Mediator.NotifyColleagues<LookupTableViewModel>("SetActiveLookupTableEditor", activeEditor);
                    Mediator.NotifyColleagues<LookupTableViewModel>("SetActiveNodeHierarchy", activeEditor);
                    Mediator.NotifyColleagues<LookupTableViewModel>("SetActiveSaveable", activeEditor);

                    if (value && !m_toolbarVisibilityRequested)
                    {
                        m_toolbarVisibilityRequested = true;
                        ShowToolbars("LookupTableToolbar", "NodeHierarchyToolbar");
                    }
                }
            }
        }

        public void Clear()
        {
            m_service.Invoke(() => ClearInternal(true));
        }

        /// <summary>
        /// With prompt false the unsaved-changes check is skipped, as after a failed load.
        /// HasDefaultValue is reset before the defaults are created so the new output copies false,
        /// and IsDirty is cleared last because the earlier steps set it.
        /// </summary>
        internal void ClearInternal(bool prompt)
        {
            if (!prompt || !IsDirty || CanClose())
            {
                string name = GetNextNewLookupTableName();
                UpdateName(name);

                m_coordinator.SetLookupTablePath(null);
                Empty();
                HasDefaultValue = false;
                CreateDefaultInputAndOutput();

                UpdateFileName();
                IsDirty = false;

                // Required to updated the UI in OpenLookupTable
                OnPropertyChanged(() => ColumnSource);
            }
        }
        
        /// <summary>
        /// Collections are emptied in place rather than replaced, so bindings to Inputs, Outputs
        /// and Entries remain valid; only the column cache is dropped.
        /// </summary>
        private void Empty()
        {
            Entries.Clear();
            Inputs.Clear();
            Outputs.Clear();
            m_columnSource = null;
            m_testViewModel.Clear();
            m_clipboard.Copy(null);
        }

        /// <summary>
        /// Outputs are rebuilt first; entries then create inputs on demand, in the order they first
        /// name them. Any exception along the way, from an unknown type id, an ineligible type or a
        /// missing default value, ends the long operation, resets the editor without prompting and
        /// shows the load-failure warning.
        /// </summary>
        private void LoadMetadata(LookupTableMetadata metadata)
        {
            int outputCount = metadata.TableOutputs.Count;

            // DALLETRA may only have 3 outputs
            if (outputCount > MaxOutputs)
            {
                ClearInternal(false);
                ShowMetadataDefinesTooManyOutputsMessage();
                return;
            }

            var outputs = Outputs;
            
            try
            {
                m_service.Enter();
                Empty();
                var types = new Dictionary<int, Type>();

                // Default values are taken as present if the file holds any, and are then read by
                // output position; a file with fewer values than outputs throws, which the catch
                // turns into a load failure.
                bool hasDefaultValue = metadata.DefaultValues.Any();
                for (int i = 0; i < outputCount; ++i)
                {
                    var type = GetType(types, metadata.TableOutputs[i].TypeId, metadata);
                    CheckValidParameterType(type);
                    var vm = new LookupTableOutputViewModel(this, metadata.TableOutputs[i].Name, type);
                    vm.HasDefaultValue = hasDefaultValue;
                    vm.DefaultValue = hasDefaultValue ? 
                                          metadata.DefaultValues[i].Value : 
                                          type.GetDefaultValueAsString();
                    m_testViewModel.AddOutput(vm.Name, outputs.Count);
                    outputs.Add(vm);
                }

                Func<LookupEntryMetadata, LookupTableInputViewModel> paramResolver = m => GetParameter(m, types, metadata);
                foreach (LookupEntryMetadata entryMetadata in metadata.LookupEntries)
                {
                    LookupEntryViewModel vm = new LookupEntryViewModel(this,
                                                                       paramResolver,
                                                                       m_root,
                                                                       entryMetadata);
                    Entries.Add(vm);
                }

                // A table whose entries name no input still gets the default input, so the editor
                // always keeps at least one.
                var input = Inputs.FirstOrDefault();
                if (input == null)
                {
                    CreateDefaultInput();
                }
                else
                {
                    input.IsSelected = true;
                }

                // A blank stored name is ignored by the Name setter, leaving the previous name in
                // place.
                UpdateName(metadata.Name);
                HasDefaultValue = hasDefaultValue;
                UpdateFileName();
                UpdateCanAddStatusOfOutputs();
                AssignRowNumbers();

                // Required to updated the UI in OpenLookupTable
                OnPropertyChanged(() => ColumnSource);
                // Cleared only after all rebuilding, since many of the steps above mark the table
                // dirty.
                IsDirty = false;
                m_service.Exit();
            }
            catch
            {
                m_service.Exit();
                ClearInternal(false);
                ShowMetadataLoadFailureMessage();
            }
        }

        /// <summary>
        /// Both the attribute's eligibility test and IComparable&lt;T&gt; must hold; otherwise it
        /// throws, which LoadMetadata catches as a load failure.
        /// </summary>
        private void CheckValidParameterType(Type type)
        {
            bool isComparable = type.ImplementsGenericInterface(typeof(IComparable<>));

            if (!PrimitiveValueTypeGenericParameterConstraintsAttribute.IsEligible(type) || !isComparable)
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Resolves each type id once per load and caches it; an id missing from the file's type
        /// list makes First throw.
        /// </summary>
        private Type GetType(Dictionary<int, Type> types, int typeId, LookupTableMetadata metadata)
        {
            Type type;
            if (!types.TryGetValue(typeId, out type))
            {
                TypeMetadata typeMetaData = metadata.Types.First(m => m.Id == typeId);
                type = Type.GetType(typeMetaData.TypeName);
                types[typeId] = type;
            }

            return type;
        }

        /// <summary>
        /// Inputs are matched by exact, case-sensitive name; an unknown name creates a new input of
        /// the entry's type and registers it with the test panel at the end.
        /// </summary>
        private LookupTableInputViewModel GetParameter(LookupEntryMetadata entry, Dictionary<int, Type> types, LookupTableMetadata metadata)
        {
            LookupTableInputViewModel input = m_inputs.FirstOrDefault(i => i.Name == entry.Name);
            if (input == null)
            {
                Type type = GetType(types, entry.TypeId, metadata);
                CheckValidParameterType(type);
                input = new LookupTableInputViewModel(this, entry.Name, type);

                var col = Inputs;
                m_testViewModel.AddInput(entry.Name, type, col.Count);
                col.Add(input);
            }
            return input;
        }

        /// <summary>
        /// Compiled table cached between test runs and dropped whenever IsDirty is set to true.
        /// </summary>
        private ILookupTable m_lookupTable;

        public ICommand TestCommand { get; private set; }

        /// <summary>
        /// Compiles the table only when no cached copy exists. A positive row from the test is
        /// searched for and shown; if no entry has that row number the selection reference is
        /// cleared. Any other result deselects the current entry.
        /// </summary>
        private void ExecuteTestCommand(object param)
        {
            m_service.Invoke(() =>
            {
                if (m_lookupTable == null)
                {
                    LookupTableMetadata metadata = CreateMetadata();
                    m_lookupTable = metadata.CreateLookupTable();
                }

                int row = m_testViewModel.Test(m_lookupTable);
                if (BringMatchingEntryIntoView)
                {
                    if (row > 0)
                    {
                        LookupEntryViewModel entry = FindEntry(Entries, row);
                        if (entry == null)
                        {
                            SelectedEntry = null;
                        }
                        else
                        {
                            entry.Show();
                        }
                    }
                    else
                    {
                        LookupEntryViewModel se = SelectedEntry;
                        if (se != null)
                        {
                            se.IsSelected = false;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Depth-first search by row number that stops at the first match in any subtree; returns
        /// null when no entry has that number.
        /// </summary>
        private LookupEntryViewModel FindEntry(ICollection<LookupEntryViewModel> entries, int rowNumber)
        {
            LookupEntryViewModel entry = null;

            foreach (LookupEntryViewModel vm in entries)
            {
                if (vm.RowNumber == rowNumber)
                {
                    entry = vm;
                }
                else
                {
                    entry = FindEntry(vm.Children, rowNumber);
                }
                if (entry != null)
                {
                    break;
                }
            }

            return entry;
        }

        /// <summary>
        /// On by default, so a test run brings the matching entry into view unless the user turns
        /// this off.
        /// </summary>
        private bool m_bringMatchingEntryIntoView = true;

        public bool BringMatchingEntryIntoView
        {
            get { return m_bringMatchingEntryIntoView; }
            set { SetProperty<bool>(ref m_bringMatchingEntryIntoView, value, () => BringMatchingEntryIntoView); }
        }
        #endregion
    }
}
