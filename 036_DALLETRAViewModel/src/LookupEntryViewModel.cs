/*
 * Models one row of a lookup table editor as a node in a tree of entries: an input parameter
 * tested by one or two operators with thresholds, plus one optional default value per table
 * output. Each entry reads its inputs, outputs, operator lists and dirty flag from a shared
 * LookupTableViewModel host, and most edits set that flag. Setting IsEditing to true snapshots the
 * editable state into a tuple, RestoreCachedState puts the snapshot back, and clearing IsEditing
 * drops it. Changes to the host's inputs and outputs reach the whole tree through recursive calls
 * that also keep the snapshot in step. Entries can be converted to and from LookupEntryMetadata,
 * moved within the tree and deep-cloned.
 */
namespace DALLETRA.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Text;
    using System.Windows.Input;
    using Cinch;
    using Lookup.Metadata;
    using MvvmCore;
    using MvvmCore.MenuItemProxies;
    using Resources;
    using DALLETRA.Extensions;

    public sealed class LookupEntryViewModel : TreeViewItemViewModel<LookupEntryViewModel>, ICloneable
    {
        /// <summary>
        /// One context menu source, built once in the static constructor, is shared by every entry
        /// through ContextMenuSource.
        /// </summary>
        private static readonly ContextMenuProxy s_contextMenuSource = new ContextMenuProxy();

        int m_rowNumber;

        bool m_isEditing;
        /// <summary>
        /// Snapshot taken when editing starts, in the order parameter, operator 1, threshold 1,
        /// operator 2, threshold 2, has-default flag and copies of the default values; null
        /// whenever no edit is in progress or the snapshot was dropped.
        /// </summary>
        Tuple<LookupTableInputViewModel, Tuple<String, OperatorType>, String,
            Tuple<String, OperatorType>, String, Boolean, List<StringRepresentationViewModel>> m_cachedState;

        String m_description;

        LookupTableInputViewModel m_selectedParameter;
        Tuple<String, OperatorType> m_selectedOperator1;
        String m_operator1Threshold;
        Boolean m_canSelectSecondOperator;
        Tuple<String, OperatorType> m_selectedOperator2;
        Boolean m_canEnterSecondThreshold;
        String m_operator2Threshold;
        /// <summary>
        /// Remembers the last second threshold while the second operator is blank, so choosing a
        /// second operator again brings back that value instead of an empty one.
        /// </summary>
        String m_cachedSecondThreshold;
        Boolean m_hasDefaultValue;
        List<StringRepresentationViewModel> m_defaultValues;

        /// <summary>
        /// Menu items are added in display order and named by string keys; the separators split
        /// them into add, move and clipboard groups.
        /// </summary>
        static LookupEntryViewModel()
        {
            ICollection<MenuItemProxy> menuItemProxies = s_contextMenuSource.Collection;
            menuItemProxies.Add(new MenuItemEntry(@"AddLookupEntryMenuItem"));
            menuItemProxies.Add(new MenuItemEntry(@"AddChildLookupEntryMenuItem"));
            menuItemProxies.Add(new MenuItemSeparator());
            menuItemProxies.Add(new MenuItemEntry(@"AdvanceNodeMenuItem"));
            menuItemProxies.Add(new MenuItemEntry(@"DeferNodeMenuItem"));
            menuItemProxies.Add(new MenuItemEntry(@"PromoteNodeMenuItem"));
            menuItemProxies.Add(new MenuItemEntry(@"DemoteNodeMenuItem"));
            menuItemProxies.Add(new MenuItemSeparator());
            menuItemProxies.Add(new MenuItemEntry(@"CutMenuItem"));
            menuItemProxies.Add(new MenuItemEntry(@"CopyMenuItem"));
            menuItemProxies.Add(new MenuItemEntry(@"PasteMenuItem"));
            menuItemProxies.Add(new MenuItemEntry(@"DeleteMenuItem"));
        }

        internal LookupEntryViewModel()
        {
            /* Note that this constructor is intended for internal use only, namely
             * for the deep cloning of the LookupEntryViewModel objects. The
             * constructor assumes, that all its members will be set from outside
             * the class.
             */
        }

        /// <summary>
        /// m_selectedParameter has to be set before anything else, because the threshold defaults
        /// and conversions use its Type. SetDefaultThresholds writes the fields directly, so those
        /// first values skip the conversion done by the threshold setters.
        /// </summary>
        internal LookupEntryViewModel(LookupTableViewModel host, LookupTableInputViewModel selectedParameter, LookupEntryViewModel parent)
            :
            base(parent)
        {
            Host = host;

            m_selectedParameter = selectedParameter;
            Operator1 = Operator1Domain.First();
            Operator2 = Operator2Domain.First();

            SetDefaultThresholds();

            HasDefaultValue = true;
            CreateDefaultValues();

            UpdateDescription();
            CreateCommands();
        }

        /// <summary>
        /// Rebuilds an entry and its whole subtree from stored metadata; selectedParameterAcquirer
        /// maps each metadata node to one of the host's inputs. The first stored operator is always
        /// read, and a second one only when exactly two are stored.
        /// </summary>
        internal LookupEntryViewModel(
            LookupTableViewModel host, Func<LookupEntryMetadata, LookupTableInputViewModel> selectedParameterAcquirer, LookupEntryViewModel parent, LookupEntryMetadata metadata
            )
            :
            base(parent)
        {
            Host = host;

            m_selectedParameter = selectedParameterAcquirer(metadata);

            // Metadata holds default values only for entries that had them (see CreateMetadata),
            // so an empty list means the entry has no default.
            this.HasDefaultValue = metadata.DefaultValues.Any();
            CreateDefaultValues();
            for(Int32 i = 0; i < metadata.DefaultValues.Count; ++i)
            {
                Type type = host.Outputs[i].Type;
                this.DefaultValues[i].Value = this.HasDefaultValue ? metadata.DefaultValues[i].Value : type.GetDefaultValueAsString();
            }
            
            Operator1 = host.EntryOperator1Domain.First(t => t.Item2 == metadata.Operators[0].Type);
            Operator1Threshold = metadata.Operators[0].Threshold;
            if(metadata.Operators.Count == 2)
            {
                Operator2 = host.EntryOperator2Domain.First(t => t.Item2 == metadata.Operators[1].Type);
                Operator2Threshold = metadata.Operators[1].Threshold;
            }
            else
            {
                Operator2 = Operator2Domain.First();
                m_cachedSecondThreshold = m_selectedParameter.Type.GetDefaultValueAsString();
            }

            UpdateDescription();

            // Children are built recursively with this entry as their parent, so the tree keeps
            // the metadata's nesting and order.
            foreach(LookupEntryMetadata entryMetadata in metadata.LookupEntries)
            {
                LookupEntryViewModel child = new LookupEntryViewModel(host, selectedParameterAcquirer, this, entryMetadata);
                this.Children.Add(child);
            }
            
            CreateCommands();
        }

        /// <summary>
        /// Called by every constructor and by Clone, because commands are not copied between
        /// instances. The two focus commands are given empty actions here; EditIfSelectedCommand
        /// starts editing only on a selected entry.
        /// </summary>
        private void CreateCommands()
        {
            this.FocusOnEditControlCommand = new SimpleCommand<object, object>(param => { });
            this.FocusOnHasDefaultValueCheckBoxCommand = new SimpleCommand<object, object>(param => { });
            this.EditIfSelectedCommand = new RelayCommand(ExecuteEditIfSelectedCommand);
        }

        public LookupTableViewModel Host { get; private set; }

        /// <summary>
        /// This property is used for list numbering rows, that will be shown in
        /// the Lookup Editor Dialog.
        /// </summary>
        public Int32 RowNumber
        {
            get
            {
                return m_rowNumber;
            }
            internal set
            {
                SetProperty(ref m_rowNumber, value, () => this.RowNumber);
            }
        }

        /// <summary>
        /// Numbers the descendants in depth-first pre-order, not this entry itself; index is passed
        /// by ref so numbering carries on across subtrees. Starting at 1 with children A (with
        /// child A1) and B gives A=1, A1=2, B=3 and leaves index at 4.
        /// </summary>
        internal void AssignRowNumbers(ref Int32 index)
        {
            foreach(LookupEntryViewModel child in this.Children)
            {
                child.RowNumber = index++;
                child.AssignRowNumbers(ref index);
            }
        }

        /// <summary>
        /// Both thresholds start from the same type default, e.g. the default string for an Int32
        /// parameter, and the second one waits in the cache until a second operator is chosen.
        /// </summary>
        private void SetDefaultThresholds()
        {
            // Entry Operator 1 Threshold is set to type default value, cached
            // for later use as if it was Entry Operator 2 Threshold.
            this.m_operator1Threshold = m_cachedSecondThreshold = m_selectedParameter.Type.GetDefaultValueAsString();
        }

        /// <summary>
        /// Creates one default value per host output in output order, so DefaultValues[i] always
        /// corresponds to Host.Outputs[i]; AddOutput and RemoveOutput keep that alignment later.
        /// </summary>
        private void CreateDefaultValues()
        {
            Int32 numOfParams = this.Host.OutputCount;
            m_defaultValues = new List<StringRepresentationViewModel>(numOfParams);
            for(Int32 i = 0; i < numOfParams; ++i)
            {
                Type outputType = this.Host.Outputs[i].Type;
                StringRepresentationViewModel vm = CreateStringRepresentation(outputType);
                m_defaultValues.Add(vm);
            }
        }

        /// <summary>
        /// Every default value view model is hooked to DefaultValue_PropertyChanged, so any change
        /// to it marks the host dirty; RemoveOutput unhooks it again.
        /// </summary>
        private StringRepresentationViewModel CreateStringRepresentation(Type type)
        {
            StringRepresentationViewModel viewModel = new StringRepresentationViewModel(type);
            viewModel.PropertyChanged += new PropertyChangedEventHandler(this.DefaultValue_PropertyChanged);
            return viewModel;
        }

        private void DefaultValue_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            this.Host.IsDirty = true;
        }

        /// <summary>
        /// Starting an edit snapshots the state and requests focus on the edit control. Ending an
        /// edit drops the snapshot and rebuilds the description, which parameter renames and type
        /// changes skip while editing. Neither step runs unless the value actually changes.
        /// </summary>
        public Boolean IsEditing
        {
            get
            {
                return m_isEditing;
            }
            set
            {
                if(SetProperty(ref m_isEditing, value, () => this.IsEditing))
                {
                    if(value)
                    {
                        CacheState();

                        FocusOnEditControlCommand.Execute(null);
                    }
                    else
                    {
                        m_cachedState = null;
                        UpdateDescription();
                    }
                }
            }
        }

        /// <summary>
        /// Default values are cloned so that edits to the live list don't change the snapshot; the
        /// other items are strings, tuples or a shared input reference, which the edit replaces
        /// rather than mutates.
        /// </summary>
        private void CacheState()
        {
            List<StringRepresentationViewModel> dvCopies = (from dv in DefaultValues
                                                            select dv.Clone()).ToList();

            m_cachedState = new Tuple<LookupTableInputViewModel, Tuple<String, OperatorType>,
                String, Tuple<String, OperatorType>, String, Boolean, List<StringRepresentationViewModel>>(
                                SelectedParameter,
                                Operator1, Operator1Threshold,
                                Operator2, Operator2Threshold,
                                HasDefaultValue, dvCopies);
        }

        /// <summary>
        /// Restores a cancelled edit; it does nothing when there is no snapshot. SelectedParameter
        /// goes first because the threshold setters convert with the selected parameter's type, and
        /// each operator goes before its threshold because the operator setters may overwrite the
        /// threshold. Default values are copied back by index, relying on the snapshot list having
        /// the same length as DefaultValues.
        /// </summary>
        internal void RestoreCachedState()
        {
            if(m_cachedState == null)
                return;
            
            SelectedParameter = m_cachedState.Item1;

            Operator1 = m_cachedState.Item2;
            Operator1Threshold = m_cachedState.Item3;

            Operator2 = m_cachedState.Item4;
            Operator2Threshold = m_cachedState.Item5;

            HasDefaultValue = m_cachedState.Item6;

            List<StringRepresentationViewModel> dvCopies = m_cachedState.Item7;
            for(Int32 i=0; i<dvCopies.Count; ++i)
                DefaultValues[i].Value = dvCopies[i].Value;

            m_cachedState = null;
        }

        public ICommand FocusOnEditControlCommand { get; private set; }

        public ICommand EditIfSelectedCommand { get; private set; }

        private void ExecuteEditIfSelectedCommand(Object param)
        {
            if(this.IsSelected)
                this.IsEditing = true;
        }

        /// <summary>
        /// Deselecting an entry that is being edited ends the edit while keeping its current
        /// values, since this path does not call RestoreCachedState.
        /// </summary>
        public override Boolean IsSelected
        {
            get
            {
                return base.IsSelected;
            }
            set
            {
                base.IsSelected = value;

                if(!value && this.IsEditing)
                    this.IsEditing = false;
            }
        }

        /// <summary>
        /// Returns null until the parameter and both operators are set. Otherwise it writes "name
        /// op1 threshold1", and when the second operator is not the first (blank) item of its
        /// domain it adds the localized "and" word and "name op2 threshold2". For example, a
        /// parameter Speed with operator text "&gt;" and threshold 5 gives "Speed &gt; 5".
        /// </summary>
        private String BuildDescription()
        {
            LookupTableInputViewModel param = SelectedParameter;
            Tuple<String, OperatorType> op1 = Operator1, op2 = Operator2;

            if(param == null || op1 == null || op2 == null)
                return null;

            const Char c = ' ';
            StringBuilder builder = new StringBuilder();

            builder.Append(param.Name);
            builder.Append(c);
            builder.Append(op1.Item1);
            builder.Append(c);
            builder.Append(Operator1Threshold);

            // System.Tuple does not overload !=, so this is a reference test against the very
            // first domain item, and Operator2 must hold an item taken from that domain.
            if(op2 != Operator2Domain.First())
            {
                builder.AppendFormat(@" {0} ", TextResources.And);

                builder.Append(param.Name);
                builder.Append(c);
                builder.Append(op2.Item1);
                builder.Append(c);
                builder.Append(Operator2Threshold);
            }

            return builder.ToString();
        }

        internal void UpdateDescription()
        {
            Description = BuildDescription();
        }

        public String Description
        {
            get
            {
                return m_description;
            }
            private set
            {
                SetProperty(ref m_description, value, () => this.Description);
            }
        }

        /// <summary>
        /// Returns the host's own input collection, so every entry lists the same parameters.
        /// </summary>
        public ObservableCollection<LookupTableInputViewModel> Parameters
        {
            get
            {
                return Host.Inputs;
            }
        }

        public LookupTableInputViewModel SelectedParameter
        {
            get
            {
                return m_selectedParameter;
            }
            // Thresholds are converted from the old parameter type to the new one only when a
            // parameter replaces another; the first assignment from null converts nothing and does
            // not mark the host dirty.
            set
            {
                LookupTableInputViewModel oldValue = m_selectedParameter;
                if(SetProperty(ref m_selectedParameter, value, () => this.SelectedParameter))
                {
                    if(oldValue != null && value != null)
                    {
                        UpdateOwnOperatorThresholds(oldValue.Type, value.Type);
                        this.Host.IsDirty = true;
                    }
                }
            }
        }

        public Tuple<String, OperatorType>[] Operator1Domain
        {
            get
            {
                return Host.EntryOperator1Domain;
            }
        }

        public Tuple<String, OperatorType> Operator1
        {
            get
            {
                return m_selectedOperator1;
            }
            // The host decides whether the first operator can start a range; if it can't,
            // CanSelectSecondOperator becomes false, which resets the second operator to blank.
            set
            {
                if(SetProperty(ref m_selectedOperator1, value, () => this.Operator1))
                {
                    CanSelectSecondOperator = this.Host.IsAllowedAsFirstRangeOperator(value);
                    this.Host.IsDirty = true;
                }
            }
        }

        public String Operator1Threshold
        {
            get
            {
                return m_operator1Threshold;
            }
            // The text is converted to the parameter's type and stored in its ToString form, so
            // the stored value is the converted value written back out. When conversion fails the
            // field is left as it was and PropertyChanged is still raised, so a bound control
            // reads the old value again.
            set
            {
                Boolean failed;
                Object result = DALLETRA.TypeConversion.ConverterFactory.Convert(
                                         value, m_selectedParameter.Type, out failed);
                if(!failed)
                {
                    if(SetProperty(ref m_operator1Threshold, result.ToString(), () => this.Operator1Threshold))
                    {
                        UpdateDescription();
                        this.Host.IsDirty = true;
                    }
                }
                else
                {
                    OnPropertyChanged(() => Operator1Threshold);
                }
            }
        }

        public Tuple<String, OperatorType>[] Operator2Domain
        {
            get
            {
                return Host.EntryOperator2Domain;
            }
        }

        public Boolean CanSelectSecondOperator
        {
            get
            {
                return m_canSelectSecondOperator;
            }
            // A false value clears the second operator, which in turn makes
            // CanEnterSecondThreshold false and nulls the second threshold.
            private set
            {
                if(SetProperty(ref m_canSelectSecondOperator, value, () => this.CanSelectSecondOperator))
                {
                    if(!value)
                        ClearSecondOperator();
                }
            }
        }

        private void ClearSecondOperator()
        {
            Operator2 = Operator2Domain.First();
        }

        public Tuple<String, OperatorType> Operator2
        {
            get
            {
                return m_selectedOperator2;
            }
            // wasBlank has to be read before the field changes. Moving away from blank first
            // brings back the remembered threshold, and then the threshold's enabled state is
            // worked out again.
            set
            {
                Boolean wasBlank = SecondOperatorIsBlank;
                if(SetProperty(ref m_selectedOperator2, value, () => this.Operator2))
                {
                    if(wasBlank)
                        Operator2Threshold = m_cachedSecondThreshold;

                    UpdateCanEnterSecondThreshold();
                    this.Host.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// A second threshold can be entered only when a second operator may be chosen and one
        /// actually has been.
        /// </summary>
        private void UpdateCanEnterSecondThreshold()
        {
            CanEnterSecondThreshold = CanSelectSecondOperator && !SecondOperatorIsBlank;
        }

        /// <summary>
        /// This is a reference comparison with the domain's first tuple, which stands for "no
        /// second operator".
        /// </summary>
        private Boolean SecondOperatorIsBlank
        {
            get
            {
                return Operator2 == Operator2Domain.First();
            }
        }

        public Boolean CanEnterSecondThreshold
        {
            get
            {
                return m_canEnterSecondThreshold;
            }
            // Enabling brings back the remembered threshold, and disabling sets the threshold to
            // null; the remembered value stays in m_cachedSecondThreshold for later.
            private set
            {
                if(SetProperty(ref m_canEnterSecondThreshold, value, () => this.CanEnterSecondThreshold))
                {
                    if(value)
                        SetSecondOperatorThreshold(m_cachedSecondThreshold);
                    else
                        SetSecondOperatorThreshold(null);
                }
            }
        }

        public String Operator2Threshold
        {
            get
            {
                return m_operator2Threshold;
            }
            // Works like Operator1Threshold, but a null conversion result is kept as null. The
            // value is remembered, and the host marked dirty, only when it changed while a second
            // threshold may be entered, so values written during operator switches don't replace
            // the remembered one.
            set
            {
                Boolean failed;
                Object result = DALLETRA.TypeConversion.ConverterFactory.Convert(
                                         value, m_selectedParameter.Type, out failed);
                if(!failed)
                {
                    String stringResult = result == null ? null : result.ToString();
                    if(SetSecondOperatorThreshold(stringResult) && CanEnterSecondThreshold)
                    {
                        m_cachedSecondThreshold = stringResult;
                        this.Host.IsDirty = true;
                    }
                }
                else
                {
                    OnPropertyChanged(() => Operator2Threshold);
                }
            }
        }

        /// <summary>
        /// Writes the field without conversion and rebuilds the description on change; the
        /// CanEnterSecondThreshold setter uses it to set null directly.
        /// </summary>
        private Boolean SetSecondOperatorThreshold(String value)
        {
            Boolean hasChanged = SetProperty(ref m_operator2Threshold, value, () => this.Operator2Threshold);
            if(hasChanged)
                UpdateDescription();

            return hasChanged;
        }

        /// <summary>
        /// Called after an input's type changes; viewModel.OldType and viewModel.Type give the
        /// conversion, and the whole subtree is visited.
        /// </summary>
        public void UpdateOperatorThresholds(LookupTableInputViewModel viewModel)
        {
            UpdateOwnOperatorThresholdsIfNecessary(viewModel);
            foreach(LookupEntryViewModel child in this.Children)
            {
                child.UpdateOperatorThresholds(viewModel);
            }
        }

        public Boolean HasDefaultValue
        {
            get
            {
                return m_hasDefaultValue;
            }
            // Toggling the flag while editing moves focus back to the checkbox; the default values
            // themselves stay as they are, whatever the flag.
            set
            {
                if(SetProperty(ref m_hasDefaultValue, value, () => this.HasDefaultValue))
                {
                    if(this.IsEditing)
                        FocusOnHasDefaultValueCheckBoxCommand.Execute(null);
                    this.Host.IsDirty = true;
                }
            }
        }

        public ICommand FocusOnHasDefaultValueCheckBoxCommand { get; private set; }

        public List<StringRepresentationViewModel> DefaultValues
        {
            get
            {
                return m_defaultValues;
            }
        }

        /// <summary>
        /// The snapshot is converted as well, so cancelling an edit after a type change restores
        /// thresholds written in the new type.
        /// </summary>
        private void UpdateOwnOperatorThresholdsIfNecessary(LookupTableInputViewModel viewModel)
        {
            if(m_cachedState != null && m_cachedState.Item1 == viewModel)
                UpdateCachedOperatorThresholds(viewModel.OldType, viewModel.Type);

            if(viewModel == SelectedParameter)
                UpdateOwnOperatorThresholds(viewModel.OldType, viewModel.Type);
        }

        /// <summary>
        /// When the second threshold is null (second operator blank), the remembered value is
        /// converted instead, so it fits the new type when a second operator is chosen again. The
        /// description is not rebuilt during an edit, because ending the edit rebuilds it.
        /// </summary>
        private void UpdateOwnOperatorThresholds(Type oldType, Type newType)
        {
            Operator1Threshold = ConvertViaString(Operator1Threshold, oldType, newType);

            String op2Threshold = Operator2Threshold;
            if(op2Threshold != null)
                Operator2Threshold = ConvertViaString(op2Threshold, oldType, newType);
            else if(m_cachedSecondThreshold != null)
                m_cachedSecondThreshold = ConvertViaString(m_cachedSecondThreshold, oldType, newType);

            if(!this.IsEditing)
                UpdateDescription();
        }

        /// <summary>
        /// Tuples are immutable, so the snapshot is rebuilt with the two converted thresholds and
        /// every other item carried over.
        /// </summary>
        private void UpdateCachedOperatorThresholds(Type oldType, Type newType)
        {
            String cachedOperator1Threshold = ConvertViaString(m_cachedState.Item3, oldType, newType);

            String cachedOperator2Threshold = m_cachedState.Item5;
            if(cachedOperator2Threshold != null)
                cachedOperator2Threshold = ConvertViaString(cachedOperator2Threshold, oldType, newType);

            m_cachedState = new Tuple<LookupTableInputViewModel, Tuple<String, OperatorType>,
                String, Tuple<String, OperatorType>, String, Boolean, List<StringRepresentationViewModel>>(m_cachedState.Item1,
                                m_cachedState.Item2, cachedOperator1Threshold,
                                m_cachedState.Item4, cachedOperator2Threshold,
                                m_cachedState.Item6, m_cachedState.Item7);
        }

        private static String ConvertViaString(String value, Type from, Type to)
        {
            return StringRepresentationViewModel.Convert(value, from, to);
        }

        /// <summary>
        /// Rebuilds the description of each entry, at any depth, whose parameter now carries the
        /// new name, except entries being edited, which rebuild it when the edit ends.
        /// </summary>
        public void ChangeName(String from, String to)
        {
            // This is okay, because the Name may be changed using 'Subject Signal List' by the client.
            if(this.SelectedParameter.Name == to && !IsEditing)
                UpdateDescription();

            foreach(LookupEntryViewModel child in this.Children)
                child.ChangeName(from, to);
        }

        /// <summary>
        /// Inserts a default value for the new output at the same index as in the host's outputs,
        /// adds a copy to any snapshot so restoring still lines up by index, and repeats this for
        /// every descendant.
        /// </summary>
        public void AddOutput(Int32 index)
        {
            Type outputType = this.Host.Outputs[index].Type;
            StringRepresentationViewModel viewModel = CreateStringRepresentation(outputType);
            DefaultValues.Insert(index, viewModel);
            if(m_cachedState != null)
                m_cachedState.Item7.Insert(index, viewModel.Clone());

            foreach(LookupEntryViewModel child in this.Children)
                child.AddOutput(index);
        }

        /// <summary>
        /// Unhooks the dirty-flag handler before removal; a new delegate for the same method and
        /// target removes the one added earlier. The snapshot and all descendants lose the same
        /// index.
        /// </summary>
        public void RemoveOutput(Int32 index)
        {
            StringRepresentationViewModel viewModel = DefaultValues[index];
            viewModel.PropertyChanged -= new PropertyChangedEventHandler(this.DefaultValue_PropertyChanged);

            DefaultValues.RemoveAt(index);
            if(m_cachedState != null)
                m_cachedState.Item7.RemoveAt(index);

            foreach(LookupEntryViewModel child in this.Children)
                child.RemoveOutput(index);
        }

        /// <summary>
        /// Retypes the live default value and its snapshot copy so both keep converting with the
        /// output's current type.
        /// </summary>
        public void ChangeOutputType(Int32 index, Type type)
        {
            DefaultValues[index].Type = type;
            if(m_cachedState != null)
                m_cachedState.Item7[index].Type = type;
        }

        /// <summary>
        /// Removes this entry with its subtree from its parent entry and marks the host dirty;
        /// nothing happens when the parent is not a LookupEntryViewModel.
        /// </summary>
        public void Remove()
        {
            IList<LookupEntryViewModel> parentCollection = ParentCollection;
            if(parentCollection != null)
            {
                parentCollection.Remove(this);
                this.Host.IsDirty = true;
            }
        }

        /// <summary>
        /// Null when the parent is missing or is not a LookupEntryViewModel, which leaves those
        /// entries out of moving and removal.
        /// </summary>
        private IList<LookupEntryViewModel> ParentCollection
        {
            get
            {
                LookupEntryViewModel parentEntry = this.Parent as LookupEntryViewModel;
                return parentEntry != null ? parentEntry.Children as IList<LookupEntryViewModel> : null;
            }
        }

        /// <summary>
        /// An entry testing the removed input is removed together with its whole subtree, so its
        /// children are not visited. Otherwise a snapshot that refers to the input is dropped so a
        /// later restore cannot bring it back, and the children are checked.
        /// </summary>
        internal void RemoveFromParentIfNecessary(LookupTableInputViewModel input)
        {
            if(this.SelectedParameter == input)
                Remove();
            else
            {
                if(m_cachedState != null && m_cachedState.Item1 == input)
                    m_cachedState = null;

                foreach(LookupEntryViewModel child in this.Children)
                    child.RemoveFromParentIfNecessary(input);
            }
        }

        internal void SetParent(LookupEntryViewModel parent)
        {
            this.Parent = parent;
        }

        public void Advance()
        {
            MoveBy(-1);
        }

        public void Defer()
        {
            MoveBy(+1);
        }

        /// <summary>
        /// Takes the entry out and reinserts it indexDelta places away; the target index must lie
        /// within the list, so Advance needs an entry that is not first and Defer one that is not
        /// last. Throws when there is no parent entry collection.
        /// </summary>
        private void MoveBy(Int32 indexDelta)
        {
            IList<LookupEntryViewModel> parentCollection = ParentCollection;
            if(parentCollection == null)
                throw new InvalidOperationException(@"The parent collection does not support this operation.");

            Int32 selfIndex = parentCollection.IndexOf(this);
            if(selfIndex > -1)
            {
                parentCollection.RemoveAt(selfIndex);
                parentCollection.Insert(selfIndex + indexDelta, this);
            }
        }

        /// <summary>
        /// Moves the entry up one level to sit just before its former parent. With grandparent
        /// children [A, P, B] and P at 1, the entry is appended as [A, P, B, X], giving
        /// newSelfIndex 3, and MoveBy(1 - 3) reinserts it at 1 to give [A, X, P, B]. Entries
        /// without a grandparent entry stay where they are.
        /// </summary>
        public void Promote()
        {
            // If the Parent is NULL, then we could simply return.
            LookupEntryViewModel parentEntry = this.Parent as LookupEntryViewModel,
                grandParentEntry = parentEntry == null ? null : parentEntry.Parent as LookupEntryViewModel;
            if(grandParentEntry == null)
                return;

            Int32 selfIndex = grandParentEntry.GetChildIndex(parentEntry);
            if(parentEntry.Children.Remove(this))
            {
                grandParentEntry.Children.Add(this);
                this.Parent = grandParentEntry;

                Int32 newSelfIndex = grandParentEntry.GetChildIndex(this);
                MoveBy(selfIndex - newSelfIndex);
            }
        }

        /// <summary>
        /// Makes the entry the last child of its next sibling and expands that sibling so the entry
        /// stays visible; the last entry in its list, or one without a parent entry, is left
        /// unchanged.
        /// </summary>
        public void Demote()
        {
            IList<LookupEntryViewModel> parentCollection = ParentCollection;
            LookupEntryViewModel nextSiblingEntry = GetNextSibling(parentCollection);
            if(nextSiblingEntry == null)
                return;

            if(parentCollection.Remove(this))
            {
                nextSiblingEntry.Children.Add(this);
                this.Parent = nextSiblingEntry;
                nextSiblingEntry.IsExpanded = true;
            }
        }

        /// <summary>
        /// Skips up to this entry, skips the entry itself and takes the one after it: in [A, B, C]
        /// B yields C and C yields null.
        /// </summary>
        private LookupEntryViewModel GetNextSibling(IEnumerable<LookupEntryViewModel> parentCollection)
        {
            return parentCollection == null
                       ? null
                       : parentCollection.SkipWhile(c => c != this).Skip(1).FirstOrDefault();
        }

        internal LookupEntryViewModel GetNextSibling()
        {
            IList<LookupEntryViewModel> parentCollection = ParentCollection;
            return GetNextSibling(parentCollection);
        }

        internal LookupEntryViewModel GetFirstChild()
        {
            return Children.FirstOrDefault();
        }

        /// <summary>
        /// Builds the stored form of the subtree. Default values are written only when
        /// HasDefaultValue is set, one per host output, with outputs named through
        /// outputIdAcquirer. The output holds one operator, or two when a second is set, followed
        /// by the children in order.
        /// </summary>
        internal LookupEntryMetadata CreateMetadata(Func<String, Int32> outputIdAcquirer, Func<Type, Int32> typeIdAcquirer)
        {
            LookupEntryMetadata host = new LookupEntryMetadata() { Name = this.SelectedParameter.Name, TypeId = typeIdAcquirer(this.SelectedParameter.Type) };
            if(HasDefaultValue)
            {
                for(Int32 i = 0; i < Host.OutputCount; ++i)
                {
                    host.DefaultValues.Add(
                        new LookupOutputParameter { TableOutputId = outputIdAcquirer(this.Host.Outputs[i].Name), Value = DefaultValues[i].Value });
                }
            }

            host.Operators.AddRange(GetOperatorMetadata());

            foreach(LookupEntryViewModel entry in Children)
            {
                LookupEntryMetadata child = entry.CreateMetadata(outputIdAcquirer, typeIdAcquirer);
                host.LookupEntries.Add(child);
            }

            return host;
        }

        /// <summary>
        /// The second operator is left out when its type is OperatorType.None, which the metadata
        /// constructor reads back as a single operator.
        /// </summary>
        private IEnumerable<EntryOperator> GetOperatorMetadata()
        {
            yield return new EntryOperator { Type = Operator1.Item2, Threshold = Operator1Threshold };

            if(Operator2.Item2 != OperatorType.None)
                yield return new EntryOperator { Type = Operator2.Item2, Threshold = Operator2Threshold };
        }

        /// <summary>
        /// Expands the parent entry before selecting this one, so the selected entry is not hidden
        /// inside a collapsed parent.
        /// </summary>
        public void Show()
        {
            TreeViewItemViewModel<LookupEntryViewModel> parent = this.Parent as TreeViewItemViewModel<LookupEntryViewModel>; // Must be done this way for C#3 compiler chained-attribution check.
            if(parent != null)
                parent.IsExpanded = true;

            this.IsSelected = true;
        }

        public ContextMenuProxy ContextMenuSource
        {
            get
            {
                return s_contextMenuSource;
            }
        }

        public Object Clone()
        {
            return Clone(null);
        }

        /// <summary>
        /// Copies the fields directly rather than through the setters, so cloning neither marks the
        /// host dirty nor runs conversions or focus commands. Host, parameter and operator tuples
        /// are shared, while default values are cloned and hooked to the clone's own handler. The
        /// snapshot is not copied. Children are cloned recursively with the new clone as their
        /// parent; the top clone's parent is null until SetParent is called.
        /// </summary>
        private LookupEntryViewModel Clone(LookupEntryViewModel parent)
        {
            LookupEntryViewModel clone = new LookupEntryViewModel();
            clone.Host = this.Host;
            clone.Parent = parent;

            clone.m_cachedSecondThreshold = this.m_cachedSecondThreshold;
            clone.m_canEnterSecondThreshold = this.m_canEnterSecondThreshold;
            clone.m_canSelectSecondOperator = this.m_canSelectSecondOperator;
            clone.m_defaultValues = new List<StringRepresentationViewModel>();
            foreach(StringRepresentationViewModel svm in this.m_defaultValues)
            {
                StringRepresentationViewModel copy = svm.Clone();
                copy.PropertyChanged += new PropertyChangedEventHandler(clone.DefaultValue_PropertyChanged);
                clone.m_defaultValues.Add(copy);
            }
            clone.m_description = this.m_description;
            clone.m_hasDefaultValue = this.m_hasDefaultValue;
            clone.m_isEditing = false; // Clone should not be edited.
            clone.m_operator1Threshold = this.m_operator1Threshold;
            clone.m_operator2Threshold = this.m_operator2Threshold;
            clone.m_selectedOperator1 = this.m_selectedOperator1;
            clone.m_selectedOperator2 = this.m_selectedOperator2;
            clone.m_selectedParameter = this.m_selectedParameter;

            clone.IsSelected = false; // Clone should not be selected.
            clone.CreateCommands();

            foreach(LookupEntryViewModel child in this.Children)
                clone.Children.Add(child.Clone(clone));

            return clone;
        }
    }
}
