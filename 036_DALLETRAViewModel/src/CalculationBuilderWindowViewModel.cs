/*
 * Backs a dialog for building a calculation as a tree of operand nodes, with Operands holding the
 * tree's root. Templates come in by drag-and-drop onto the canvas or through the
 * SelectedOperandTemplateChanged message. The Insert, Replace, Move, Extract and Delete commands
 * then edit the tree around SelectedItem. Every node this class creates uses the shared m_scope.
 * Each new root is given the ReplaceRoot and SetRepresentation callbacks, so nodes can swap the
 * root and update the displayed text. The Calculation property converts both ways: reading builds
 * an Operand from the root, and writing rebuilds the scope and the tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Cinch;
using System.Windows.Input;
using DALLETRA.MathExpressions;
using DALLETRA.ViewModel.Reference;
using System.Windows;
using DALLETRA.MvvmCore;
using System.Linq;
using DALLETRA.MvvmCore.Contracts;
using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.ViewModel
{
    [ExportViewModel("DALLETRA.ViewModel.CalculationBuilderWindowViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class CalculationBuilderWindowViewModel : DialogViewModelBase, ISelectedObjectsProvider
    {
        private ObservableCollection<Object> m_operands;
        /// <summary>
        /// Parameter scope shared by every node created here. Only the Calculation setter replaces
        /// it, with one derived from the incoming operand; drops, inserts and extracts keep reusing
        /// the current one.
        /// </summary>
        private ParameterScope m_scope = new ParameterScope();
        private Boolean m_isEmpty = true;
        private String m_representation;
        /// <summary>
        /// Last template announced through the SelectedOperandTemplateChanged mediator message.
        /// Insert and Replace stay disabled while it is null.
        /// </summary>
        private OperandTemplateViewModel m_selectedTemplate;

        [ImportingConstructor]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "3", Justification="Value cannot be null - annotation issue in MEFedMVVM")]
        internal CalculationBuilderWindowViewModel(IViewAwareStatus status, IMediator mediator)
            : base(status, mediator)
        {
            CreateCommands();
            CreateOperandsCollection();
            CreateBindingCollection();
        }

        #region MediatorRegistrar

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);

            registrar.Add<OperandTemplateViewModel>("SelectedOperandTemplateChanged", SetSelectedOperandTemplate);
        }

        #endregion

        private void CreateCommands()
        {
            // The SimpleCommands receive EventToCommandArgs forwarded from view events. Each
            // RelayCommand below pairs an action with a CanExecute check on SelectedItem and the
            // stored template.
            SelectedItemChangedCommand = new SimpleCommand<Object, EventToCommandArgs>
                (SelectedItemChangedCommandExecuted);

            DragOverCanvasCommand = new SimpleCommand<Object, EventToCommandArgs>
                (DragOverCanvasCommandExecuted);

            DropCanvasCommand = new SimpleCommand<Object, EventToCommandArgs>
                (DropCanvasCommandExecuted);

            InsertCommand = new RelayCommand(InsertCommandExecuted, CanExecuteInsertCommand);
            ReplaceCommand = new RelayCommand(ReplaceCommandExecuted, CanExecuteReplaceCommand);
            MoveLeftCommand = new RelayCommand(MoveLeftCommandExecuted, CanExecuteMoveLeftCommand);
            MoveRightCommand = new RelayCommand(MoveRightCommandExecuted, CanExecuteMoveRightCommand);
            ExtractCommand = new RelayCommand(ExtractCommandExecuted, CanExecuteExtractCommand);
        }

        private void CreateOperandsCollection()
        {
            m_operands = new ObservableCollection<Object>();
            // Recomputes IsEmpty on every change. ReplaceRoot clears and then adds, so replacing a
            // root briefly sets IsEmpty to true before it turns false again.
            m_operands.CollectionChanged += (s, e) => IsEmpty = (m_operands.Count == 0);
        }

        /// <summary>
        /// Within this class only ReplaceRoot adds to this collection, and it clears first. The
        /// collection therefore holds either nothing or a single root node.
        /// </summary>
        public ObservableCollection<Object> Operands
        {
            get { return m_operands; }
        }

        public Boolean IsEmpty
        {
            get
            {
                return m_isEmpty;
            }
            private set
            {
                SetProperty(ref m_isEmpty, value, () => IsEmpty);
            }
        }

        #region DragOverCanvasCommand

        public ICommand DragOverCanvasCommand
        {
            get;
            private set;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification="Value cannot be null - unsure why annotation not noticed by FxCop")]
        private void DragOverCanvasCommandExecuted(EventToCommandArgs args)
        {
            // Accepts the drag only when the payload carries an OperandTemplateViewModel, showing
            // Copy; any other data shows None. Marking the event handled keeps it from being
            // processed further.
            var e = args.EventArgs as DragEventArgs;
            object data = e.Data.GetData(typeof(OperandTemplateViewModel));
            e.Effects = e.Effects = data == null ? DragDropEffects.None : DragDropEffects.Copy;
            e.Handled = true;
        }

        #endregion

        #region DropCanvasCommand

        public ICommand DropCanvasCommand
        {
            get;
            private set;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Value cannot be null - unsure why annotation not noticed by FxCop")]
        private void DropCanvasCommandExecuted(EventToCommandArgs args)
        {
            var e = args.EventArgs as DragEventArgs;

            // The finally block marks the event handled even if reading the data or building the
            // node throws.
            try
            {
                object data = e.Data.GetData(typeof(OperandTemplateViewModel));
                e.Effects = data == null ? DragDropEffects.None : DragDropEffects.Copy;

                if (data != null)
                {
                    var template = (OperandTemplateViewModel)data;
                    // A dropped template becomes a new root with no parent. Passing insert false
                    // and swapOperators true makes ReplaceRoot call SwapOperators with the old
                    // root and the new node before discarding the old root.
                    var replacement = OperandNodeViewModel.Create(template, m_scope, null);
                    ReplaceRoot(replacement, false, true);
                }
            }
            finally
            {
                e.Handled = true;
            }
        }

        private void ReplaceRoot(OperandNodeViewModel replacement, Boolean insert, Boolean swapOperators)
        {
            // The current root, or null on an empty canvas. When the root or the replacement is
            // not the subtype a helper expects, the as casts hand that helper null.
            var root = Operands.FirstOrDefault() as OperandNodeViewModel;
            
            if (insert)
            {
                OperatorNodeViewModel.InsertOperator(root as DefinedOperandNodeViewModel, replacement as OperatorNodeViewModel, m_scope);
            }
            else if (swapOperators)
            {
                OperatorNodeViewModel.SwapOperators(root as OperatorNodeViewModel, replacement as OperatorNodeViewModel, m_scope);
            }

            // The old root is discarded only after the insert or swap step has been given it, and
            // before the collection is cleared.
            if (root != null)
            {
                root.Discard();
            }
            Operands.Clear();

            if (replacement != null)
            {
                Operands.Add(replacement);
                // Handing the new root these callbacks lets the node replace the whole tree, or
                // change the displayed text, without holding a reference to this view model.
                replacement.ReplaceRoot = ReplaceRoot;
                replacement.SetRepresentation = SetRepresentation;
                replacement.IsSelected = true;
            }

            // Representation follows the new root's Description. It becomes null when a null
            // replacement clears the tree.
            Representation = replacement == null ? null : replacement.Description;
        }

        private void SetRepresentation(String value)
        {
            Representation = value;
        }

        public String Representation
        {
            get { return m_representation; }
            private set { SetProperty(ref m_representation, value, () => Representation); }
        }

        #endregion

        #region DeleteCommand

        public CommandBindingCollection BindingCollection
        {
            get;
            private set;
        }

        private void CreateBindingCollection()
        {
            var collection = new CommandBindingCollection();

            collection.Add(new CommandBinding(
                                  ApplicationCommands.Delete,
                                  DeleteSelectedItem,
                                  CanDeleteSelectedItem));

            BindingCollection = collection;
        }

        /// <summary>
        /// Delete is enabled only when the selection is a DefinedOperandNodeViewModel. That check
        /// is what allows DeleteSelectedItem to dereference and cast SelectedItem without a null
        /// test.
        /// </summary>
        private void CanDeleteSelectedItem(Object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = SelectedItem is DefinedOperandNodeViewModel;
        }

        private void DeleteSelectedItem(Object sender, ExecutedRoutedEventArgs args)
        {
            var selected = SelectedItem;
            var parent = selected.Parent;

            // A node without a parent is the root, so deleting it empties the whole tree and
            // clears its text.
            if (parent == null)
            {
                Operands.Clear();
                Representation = null;
            }
            else
            {
                // Inside an operator, the parent removes the child and may return a placeholder in
                // its slot. Selecting that placeholder keeps a selection in place after the
                // delete.
                var placeholder = parent.RemoveOperand((DefinedOperandNodeViewModel)selected);

                if (placeholder != null)
                {
                    placeholder.IsSelected = true;
                }
            }
            
            // The removed node is discarded last, after it has been detached from its parent or
            // from Operands.
            selected.Discard();
        }

        #endregion

        #region SelectedItemChangedCommand

        public OperandNodeViewModel SelectedItem
        {
            get;
            private set;
        }

        public ICommand SelectedItemChangedCommand
        {
            get;
            private set;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification="Value cannot be null - unsure why annotation not noticed by FxCop")]
        private void SelectedItemChangedCommandExecuted(EventToCommandArgs args)
        {
            // A parameter that is not an OperandNodeViewModel, including null, leaves SelectedItem
            // null. The property grid is notified in either case.
            SelectedItem = args.CommandParameter as OperandNodeViewModel;
            UpdatePropertyGrid();
        }

        public Object Owner
        {
            get;
            set;
        }

        private void UpdatePropertyGrid()
        {
            // Passes this view model as the ISelectedObjectsProvider together with Owner. A
            // receiver of PropertyGridSelectionChanged can then call GetSelectedObjects for the
            // current node.
            var workspaceInfo = new WorkspaceOwnerInfo<ISelectedObjectsProvider>
            {
                Owner = this.Owner,
                Data = this
            };

            Mediator.NotifyColleagues("PropertyGridSelectionChanged", workspaceInfo);
        }

        /// <summary>
        /// Always returns a one-element array holding SelectedItem, which is null when nothing is
        /// selected.
        /// </summary>
        public Object[] GetSelectedObjects()
        {
            return new[] 
            { 
                SelectedItem
            };
        }

        #endregion

        #region Calculation

        public Operand Calculation
        {
            get
            {
                // Returns null when Operands is empty or its root is not a
                // DefinedOperandNodeViewModel. Otherwise the root builds the Operand tree from its
                // children.
                var root = Operands.FirstOrDefault() as DefinedOperandNodeViewModel;
                return root == null ? null : root.Build();
            }
            set
            {
                OperandNodeViewModel vm;

                if (value == null)
                {
                    vm = null;
                }
                else
                {
                    // The scope is rebuilt from the incoming operand before any node is created,
                    // so the new nodes share it. Setting null keeps the old scope and only clears
                    // the tree.
                    m_scope = ParameterScope.Create(value);
                    vm = OperandNodeViewModel.Create(value, m_scope, null);
                }

                // With neither the insert nor the swap flag set, the old root is simply discarded
                // and the new one installed.
                ReplaceRoot(vm, false, false);
            }
        }

        #endregion

        #region InsertCommand

        public ICommand InsertCommand
        {
            get;
            private set;
        }

        private Boolean CanExecuteInsertCommand(Object param)
        {
            var selected = SelectedItem;

            // Insert needs a template whose Type derives from Operator, plus a selected node that
            // is not a placeholder. Replace, by contrast, only needs a template and any selection.
            return m_selectedTemplate != null && 
                   typeof(Operator).IsAssignableFrom(m_selectedTemplate.Type) &&
                   selected != null &&
                   !(selected is OperandPlaceholderNodeViewModel);
        }

        private void InsertCommandExecuted(Object param)
        {
            CreateFromTemplateAndPosition(true);
        }

        #endregion

        #region ReplaceCommand

        public ICommand ReplaceCommand
        {
            get;
            private set;
        }

        private Boolean CanExecuteReplaceCommand(Object param)
        {
            OperandNodeViewModel selected = SelectedItem;
            return m_selectedTemplate != null && selected != null;
        }

        private void ReplaceCommandExecuted(Object param)
        {
            CreateFromTemplateAndPosition(false);
        }

        private void CreateFromTemplateAndPosition(Boolean insert)
        {
            var selected = SelectedItem;

            if (selected != null && m_selectedTemplate != null)
            {
                // The new node is created under the selected node's parent so it can stand in that
                // node's position. The insert flag is what separates the Insert command from
                // Replace inside selected.Replace.
                var vm = OperandNodeViewModel.Create(m_selectedTemplate, m_scope, selected.Parent);
                selected.Replace(vm, insert);
            }
        }

        #endregion

        #region MoveLeftCommand

        public ICommand MoveLeftCommand
        {
            get;
            private set;
        }

        private Boolean CanExecuteMoveLeftCommand(Object param)
        {
            // GetChildOperandIndex yields -1 when there is no selection or no parent, so Move Left
            // is enabled only from index 1 upward.
            return GetChildOperandIndex(SelectedItem) > 0;
        }

        private void MoveLeftCommandExecuted(Object param)
        {
            var selected = SelectedItem;
            OperatorNodeViewModel parent;
            var index = GetChildOperandIndex(selected, out parent);
            // CanExecute has already ensured a parent and an index above zero, so parent is not
            // null here. The true flag is what distinguishes this call from the one in Move Right.
            parent.MoveOperand(index, true);
            // The moved node is marked selected again so the selection follows it to its new
            // position.
            selected.IsSelected = true;
        }

        #endregion

        #region MoveRightCommand

        public ICommand MoveRightCommand
        {
            get;
            private set;
        }

        private Boolean CanExecuteMoveRightCommand(Object param)
        {
            var selected = SelectedItem;
            var siblingCount = GetSiblingCount(selected);

            // Example: with three siblings, index 2 gives 2 < 2, which is false, so the last child
            // cannot move right. No selection or no parent gives -1 < -1, also false.
            return GetChildOperandIndex(selected) < siblingCount - 1;
        }

        private void MoveRightCommandExecuted(Object param)
        {
            var selected = SelectedItem;
            OperatorNodeViewModel parent;
            var index = GetChildOperandIndex(selected, out parent);
            parent.MoveOperand(index, false);
            selected.IsSelected = true;
        }

        #endregion

        private Int32 GetSiblingCount(OperandNodeViewModel viewModel)
        {
            var parent = GetParent(viewModel);
            // A node without a parent, or a null node, counts as having zero siblings.
            return parent == null ? 0 : parent.ChildCount;
        }

        private Int32 GetChildOperandIndex(OperandNodeViewModel viewModel)
        {
            var selected = SelectedItem;
            OperatorNodeViewModel p;
            return GetChildOperandIndex(selected, out p);
        }

        /// <summary>
        /// Finds the parent and the node's position in its Children. It returns -1 with a null
        /// parent when the node is null or is the root, and IndexOf gives -1 if the node is not
        /// among the children.
        /// </summary>
        private Int32 GetChildOperandIndex(OperandNodeViewModel viewModel, out OperatorNodeViewModel parent)
        {
            parent = GetParent(viewModel);
            if (parent == null)
            {
                return -1;
            }
            var collection = (IList<OperandNodeViewModel>)parent.Children;
            return collection.IndexOf(viewModel);
        }

        private OperatorNodeViewModel GetParent(OperandNodeViewModel viewModel)
        {
            return viewModel == null ? null : viewModel.Parent;
        }

        private void SetSelectedOperandTemplate(OperandTemplateViewModel template)
        {
            m_selectedTemplate = template;
        }

        #region ExtractCommand

        public ICommand ExtractCommand
        {
            get;
            private set;
        }

        private Boolean CanExecuteExtractCommand(Object param)
        {
            var operatorNode = SelectedItem as OperatorNodeViewModel;
            // Extract is enabled only for an operator node that has at least one defined child to
            // pull out.
            return operatorNode != null && operatorNode.Children.Any(vm => vm is DefinedOperandNodeViewModel);
        }

        private void ExtractCommandExecuted(Object param)
        {
            var selected = SelectedItem as OperatorNodeViewModel;
            if (selected == null)
            {
                return;
            }

            var child = selected.Children.FirstOrDefault(c => c is DefinedOperandNodeViewModel) as DefinedOperandNodeViewModel;
            if (child == null)
            {
                return;
            }

            // The first defined child is built into an Operand and recreated as a fresh node under
            // the selected operator's own parent. That lets the new node take the operator's place
            // in the tree.
            var extractedOperand = child.Build();
            var parent = GetParent(selected);
            var replacement = OperandNodeViewModel.Create(extractedOperand, m_scope, parent);

            // With no parent the operator is the root, so the extracted node becomes the new root
            // without an insert or swap. Otherwise the parent swaps the operator for the new node.
            if (parent == null)
            {
                ReplaceRoot(replacement, false, false);
            }
            else
            {
                parent.SwapOperand(selected, (DefinedOperandNodeViewModel)replacement, false);
            }

            replacement.IsSelected = true;
        }

        #endregion
    }
}
