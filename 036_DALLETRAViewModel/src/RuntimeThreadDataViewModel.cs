/*
 * Node in a flattened tree showing a thread's runtime data members, with in-place editing of their
 * values. Each node keeps values copied from a ThreadData and finds the interruptible component
 * and the runtime manager by walking Parent links to a root that overrides GetInterruptibleInfo.
 * The member-key path sent to the runtime is built by walking up the same way. Children are loaded
 * from the runtime manager on demand, and UpdateSelfAndChildren reconciles them by key on refresh.
 * An edit goes through the Value setter, which writes to the runtime and then either asks the root
 * for a refresh or shows the value the runtime returned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Input;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Server.Services;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    internal class RuntimeThreadDataViewModel : FlattenedTreeViewItemViewModel
    {
        #region fields...

        private string m_imageName;
        private string m_name;
        private string m_typeName;
        /// <summary>
        /// Identifies this node among its siblings during reconciliation and is its segment of the
        /// property path sent to the runtime.
        /// </summary>
        private string m_key;
        private string m_value;
        private string m_formattedValue;
        private bool m_canUpdate;
        private bool m_isUpdating;
        private bool m_isNullable;
        private bool m_isNull;
        /// <summary>
        /// Set by CancelUpdateCommand so the Value setter drops assignments until edit mode is
        /// entered again.
        /// </summary>
        private bool m_cancelUpdate;

        #endregion

        /// <summary>
        /// Leaves all fields at their defaults, and the commands are not created.
        /// </summary>
        public RuntimeThreadDataViewModel()
        {
            
        }

        public RuntimeThreadDataViewModel(RuntimeThreadDataViewModel parent, int level, int threadId, ThreadData threadData) 
            : base(parent, threadData.HasDataMembers)
        {
            this.Level = level;
            this.ThreadId = threadId;

            // Values are loaded before the commands are created.
            Update(threadData);
            SetCommands();
        }

        #region member viewmodel updates...

        /// <summary>
        /// m_key is assigned directly and m_value through SetProperty. Going through the Value
        /// setter would write the value back to the runtime. m_value is set before IsNull, so the
        /// IsNull setter already sees the new value when it decides whether to touch Value.
        /// </summary>
        private void Update(ThreadData threadData)
        {
            this.ImageName = GetImageName(threadData.Category);
            this.Name = threadData.Name;
            m_key = threadData.Key;
            this.TypeName = threadData.TypeName;
            base.SetProperty(ref m_value, threadData.Value, () => this.Value);
            this.FormattedValue = threadData.FormattedValue;
            this.CanUpdate = !threadData.IsReadOnly;
            this.IsNullable = threadData.IsNullable;
            this.IsNull = threadData.IsNull;
        }

        /// <summary>
        /// Expanded nodes reconcile their existing children in place. Collapsed nodes that have
        /// members clear their children with true, and nodes without members clear them with false.
        /// </summary>
        internal void UpdateSelfAndChildren(ThreadData threadData)
        {
            Update(threadData);

            if (threadData.HasDataMembers)
            {
                if (this.IsExpanded)
                {
                    MatchNewPropertyValuesWithExisting();
                }
                else
                {

                    ClearChildren(true);
                }
            }
            else
            {

                ClearChildren(false);
            }
        }

        /// <summary>
        /// Each new ThreadData at index i reuses the child with the same key, updating it
        /// recursively, or else a new child is inserted at i; a reused child found further down is
        /// moved up to i. Unmatched children are removed afterwards. Example: children [a,b,c] with
        /// new keys [c,a] become [c,a,b] after moving c, then b is removed, leaving [c,a].
        /// </summary>
        private void MatchNewPropertyValuesWithExisting()
        {
            // A null result counts as empty, which removes every existing child.
            var propertyValues = GetPropertyValues() ?? new ThreadData[0];
            var existingChildren = Children.Cast<RuntimeThreadDataViewModel>().ToArray();
            var childManipulator = Children as IList<FlattenedTreeViewItemViewModel>;

            var children = new List<RuntimeThreadDataViewModel>(propertyValues.Length);

            for (int i = 0; i < propertyValues.Length; ++i)
            {
                var td = propertyValues[i];
                var vm = existingChildren.FirstOrDefault(vmm => vmm.m_key == td.Key);

                if (vm == null)
                {
                    vm = CreateChildViewModel(td);
                    childManipulator.Insert(i, vm);
                }
                else
                {

                    vm.UpdateSelfAndChildren(td);

                    var index = childManipulator.IndexOf(vm);

                    if (index > i)
                    {
                        childManipulator.RemoveAt(index);
                        childManipulator.Insert(i, vm);
                    }
                }

                children.Add(vm);
            }

            var toRemove =
                existingChildren.Except(children);

            foreach (var removeMe in toRemove)
            {
                childManipulator.Remove(removeMe);
            }
        }


        private void SetCommands()
        {
            this.ToggleIsExpandedCommand = new RelayCommand(ExecuteToggleIsExpandedCommand);
            this.EnterEditModeCommand = new RelayCommand(ExecuteEnterEditModeCommand, CanExecuteEnterEditModeCommand);
            this.ExitEditModeCommand = new RelayCommand(ExecuteExitEditModeCommand);
            this.CancelUpdateCommand = new RelayCommand(ExecuteCancelUpdateCommand);
        }

        #endregion

        #region view model data...

        public int Level
        {
            get;
            private set;
        }

        public int ThreadId
        {
            get;
            private set;
        }

        public string ImageName
        {
            get
            {
                return m_imageName;
            }
            private set
            {
                base.SetProperty(ref m_imageName, value, () => this.ImageName);
            }
        }

        public string Name
        {
            get
            {
                return m_name;
            }
            private set
            {
                base.SetProperty(ref m_name, value, () => this.Name);
            }
        }

        public string TypeName
        {
            get
            {
                return m_typeName;
            }
            private set
            {
                base.SetProperty(ref m_typeName, value, () => this.TypeName);
            }
        }

        public string Value
        {
            get
            {
                return m_value;
            }
            set
            {
                // The setter does nothing after a cancel, on a read-only value, or when the value
                // is unchanged. Otherwise it sends the new string to the runtime under this node's
                // property path.
                if (!m_cancelUpdate && this.CanUpdate && base.SetProperty(ref m_value, value, () => this.Value))
                {
                    var info = GetInterruptibleInfo();
                    var interruptible = info == null ? null : info.Interruptible as IHierarchicalComponent;

                    if (interruptible != null)
                    {
                        var propertyName = GetHierarchicalPropertyName();
                        var result = info.RuntimeManager.SetData(interruptible, this.ThreadId, propertyName, value);

                        if (result.Succeeded)
                        {
                            // On success the node leaves edit mode and the refresh request goes up
                            // to the root, which reloads the data.
                            this.IsUpdating = false;

                            RequestRuntimeDataRefresh();
                        }
                        else
                        {

                            // The value the runtime returned is written to the field directly, so
                            // it is not sent back to the runtime.
                            base.SetProperty(ref m_value, result.UpdatedValue, () => this.Value);
                            this.FormattedValue = result.UpdatedFormattedValue;
                        }

                        // IsNull is synced to the stored value; when it flips to true, its setter
                        // calls Value with null while m_value is already null.
                        this.IsNull = m_value == null;
                    }
                }
            }
        }

        public string FormattedValue
        {
            get
            {
                return m_formattedValue;
            }
            private set
            {
                base.SetProperty(ref m_formattedValue, value, () => this.FormattedValue);
            }
        }

        public bool CanUpdate
        {
            get
            {
                return m_canUpdate;
            }
            private set
            {
                base.SetProperty(ref m_canUpdate, value, () => this.CanUpdate);
            }
        }

        public bool IsUpdating
        {
            get
            {
                return m_isUpdating;
            }
            set
            {
                base.SetProperty(ref m_isUpdating, value, () => this.IsUpdating);
            }
        }

        public bool IsNullable
        {
            get
            {
                return m_isNullable;
            }
            private set
            {
                base.SetProperty(ref m_isNullable, value, () => this.IsNullable);
            }
        }

        public bool IsNull
        {
            get
            {
                return m_isNull;
            }
            set
            {
                // Runs only on a change: true clears Value, which is written to the runtime
                // through the Value setter, and false replaces a null Value with an empty string.
                if (base.SetProperty(ref m_isNull, value, () => this.IsNull))
                {
                    if (value)
                    {
                        this.Value = null;
                    }
                    else
                    {

                        if (this.Value == null)
                        {
                            this.Value = String.Empty;
                        }
                    }
                }
            }
        }

        #endregion

        #region hierarchy...

        /// <summary>
        /// By default each node asks its parent, so only a root override supplies real data; a node
        /// with no such parent gets null.
        /// </summary>
        protected virtual InterruptibleInfo GetInterruptibleInfo()
        {
            var parent = this.Parent as RuntimeThreadDataViewModel;

            return parent == null ? null : parent.GetInterruptibleInfo();
        }

        protected sealed class InterruptibleInfo
        {
            public IInterruptible Interruptible
            {
                get;
                set;
            }

            public IRuntimeManager RuntimeManager
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Forwarded up the parent chain until a root override handles it; without one the request
        /// is dropped.
        /// </summary>
        protected virtual void RequestRuntimeDataRefresh()
        {
            var parent = this.Parent as RuntimeThreadDataViewModel;

            if (parent != null)
            {
                parent.RequestRuntimeDataRefresh();
            }
        }

        /// <summary>
        /// LoadChildren casts Children to this type, so this collection type is required.
        /// </summary>
        protected override ICollection<FlattenedTreeViewItemViewModel> CreateCollection()
        {
            
            return new BatchingSynchronisedObservableCollection<FlattenedTreeViewItemViewModel>();
        }

        protected override void LoadChildren()
        {
            var collection = this.Children as BatchingSynchronisedObservableCollection<FlattenedTreeViewItemViewModel>;
            var viewModels = CreateChildViewModels();

            // All child nodes are added inside one batch operation rather than one at a time.
            collection.PerformBatchOperation(
                o =>
                {
                    
              collection.AddRange(viewModels);
                },
                null);
        }

        private RuntimeThreadDataViewModel[] CreateChildViewModels()
        {
            var properyValues = GetPropertyValues();
            var valuesLength = properyValues == null ? 0 : properyValues.Length;
            var childViewModels = new RuntimeThreadDataViewModel[valuesLength];

            for (int i = 0; i < valuesLength; i++)
            {
                childViewModels[i] = CreateChildViewModel(properyValues[i]);
            }

            return childViewModels;
        }

        private RuntimeThreadDataViewModel CreateChildViewModel(ThreadData threadData)
        {
            return new RuntimeThreadDataViewModel(this, this.Level + 1, this.ThreadId, threadData);
        }

        /// <summary>
        /// With no interruptible hierarchical component there is no runtime call, and the result is
        /// an empty array.
        /// </summary>
        private ThreadData[] GetPropertyValues()
        {
            ThreadData[] propertyValues;

            var info = GetInterruptibleInfo();
            var interruptible = info == null ? null : info.Interruptible as IHierarchicalComponent;

            if (interruptible == null)
            {

                propertyValues = new ThreadData[0];
            }
            else
            {
                var propertyName = GetHierarchicalPropertyName();

                propertyValues = info.RuntimeManager.GetPropertyValues(interruptible, this.ThreadId, propertyName);
            }

            return propertyValues;
        }

        private string[] GetHierarchicalPropertyName()
        {
            var name = new HierarchicalName();

            BuildHierarchicalPropertyName(name);

            return name.ToArray();
        }

        /// <summary>
        /// Each node adds its own key and then calls its parent, so the path collects keys from
        /// this node up to the root, which adds nothing.
        /// </summary>
        protected virtual void BuildHierarchicalPropertyName(IHierarchicalName name)
        {
            name.AppendRoot(m_key);

            var parent = this.Parent as RuntimeThreadDataViewModel;

            if (parent != null)
            {

                parent.BuildHierarchicalPropertyName(name);
            }
        }

        #endregion

        #region commands...

        public ICommand ToggleIsExpandedCommand
        {
            get;
            private set;
        }

        private void ExecuteToggleIsExpandedCommand(object param)
        {
            this.IsExpanded = !this.IsExpanded;
        }

        public ICommand EnterEditModeCommand
        {
            get;
            private set;
        }

        private bool CanExecuteEnterEditModeCommand(object param)
        {
            // Edit mode is offered only for values the runtime reported as writable.
            return this.CanUpdate;
        }

        private void ExecuteEnterEditModeCommand(object param)
        {
            // Clearing the flag lets Value edits made in this session reach the runtime again.
            m_cancelUpdate = false;
            this.IsUpdating = true;
        }

        public ICommand ExitEditModeCommand
        {
            get;
            private set;
        }

        private void ExecuteExitEditModeCommand(object param)
        {
            this.IsUpdating = false;
        }

        public ICommand CancelUpdateCommand
        {
            get;
            private set;
        }

        private void ExecuteCancelUpdateCommand(object param)
        {
            // The flag is set before leaving edit mode, so any Value assignment arriving after the
            // cancel is ignored.
            m_cancelUpdate = true;
            this.IsUpdating = false;
        }

        #endregion


        private static string GetImageName([NotNull] DataMemberCategory category)
        {
            // Any category not listed here, including unknown values, falls through to the default
            // image.
            switch (category)
            {
                case DataMemberCategory.Root:
                    return "RootData";

                case DataMemberCategory.Property:
                    return "PropertyData";

                case DataMemberCategory.EnumeratedMember:
                    return "EnumeratedMemberData";

                default:
                    return "AttachedPropertyData";
            }
        }
    }
}
