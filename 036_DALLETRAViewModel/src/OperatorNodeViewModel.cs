/*
 * View-model node for an operator in an editable expression tree. Its children are operand nodes,
 * one per operator slot in slot order, each either a defined operand or a placeholder for an empty
 * slot. Build writes each child's built operand back into the operator's slots by index and
 * returns the same operator instance. The insert, swap, remove and move methods edit the Children
 * list in place, discard the nodes they replace, carry placeholder names across, and request a
 * description refresh.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DALLETRA.Common;
using DALLETRA.MathExpressions;

namespace DALLETRA.ViewModel
{
    public sealed class OperatorNodeViewModel : DefinedOperandNodeViewModel
    {
        #region fields

        /// <summary>
        /// This single instance is filled in and returned by every Build call, so its slots always
        /// reflect the children as of the last build.
        /// </summary>
        Operator m_operator;

        #endregion

        #region constructor

        internal OperatorNodeViewModel(Type type, [NotNull] string displayName, ParameterScope scope, OperatorNodeViewModel parent)
            : base(displayName, scope, parent)
        {
            // The type must derive from Operator and have a parameterless constructor, otherwise
            // the activation or the cast throws.
            m_operator = (Operator) Activator.CreateInstance(type);
            CreateOperands(m_operator);
        }

        internal OperatorNodeViewModel(Operator op, ParameterScope scope, OperatorNodeViewModel parent)
            : base(DefinedOperandNodeViewModel.GetDisplayName(op), scope, parent)
        {
            m_operator = op;
            CreateOperands(op);
        }

        /// <summary>
        /// Child index i corresponds to operand slot i; Build, RemoveOperand and MoveOperand all
        /// depend on that alignment.
        /// </summary>
        private void CreateOperands(Operator op)
        {
            for (int i = 0; i < op.OperandCount; i++)
            {
                var placeholderName = op.GetPlaceholderName(i);
                var operand = op[i];
                OperandNodeViewModel operandViewModel;

                if (operand == null)
                {
                    // An empty slot becomes a placeholder node so the slot stays visible and can
                    // be filled later.
                    operandViewModel = new OperandPlaceholderNodeViewModel(this.Scope, this);
                }
                else
                {
                    operandViewModel = OperandNodeViewModel.Create(operand, this.Scope, this);
                }

                operandViewModel.PlaceholderName = placeholderName;
                base.Children.Add(operandViewModel);
            }
        }

        #endregion

        #region public methods
        /// <summary>
        /// The description is produced by rebuilding the whole subtree, so it reflects the current
        /// children rather than a cached state.
        /// </summary>
        public override string GetDescription()
        {
            Operand op = Build();
            return op.Representation;
        }

        public override Operand Build()
        {
            var operandViewModels = this.Children.ToList();

            // Example: children [defined x, placeholder] set slot 0 to x's built operand and slot
            // 1 to null.
            for (int i = 0; i < operandViewModels.Count; i++)
            {
                var operandViewModel = operandViewModels[i] as DefinedOperandNodeViewModel;

                m_operator[i] = operandViewModel == null ? null : operandViewModel.Build();
            }

            return m_operator;
        }

        /// <summary>
        /// Wraps an existing child in newOperator and puts newOperator in that child's position;
        /// nothing happens when existingOperand is not a child or newOperator is null.
        /// </summary>
        internal void InsertOperand(DefinedOperandNodeViewModel existingOperand, OperatorNodeViewModel newOperator)
        {
            var childrenManipulator = (IList<OperandNodeViewModel>) this.Children;
            var existingOperandIndex = childrenManipulator.IndexOf(existingOperand);

            if (existingOperandIndex >= 0 && newOperator != null)
            {
                InsertOperator(existingOperand, newOperator, this.Scope);

                childrenManipulator[existingOperandIndex] = newOperator;

                RequestDescriptionUpdate();
            }
        }

        /// <summary>
        /// Only the first placeholder slot of newOperator is filled; if newOperator has no
        /// placeholder, nothing changes and existingOperand is not discarded.
        /// </summary>
        internal static void InsertOperator(DefinedOperandNodeViewModel existingOperand, OperatorNodeViewModel newOperator, ParameterScope scope)
        {
            if (existingOperand == null || newOperator == null)
            {
                return;
            }

            var children = (IList<OperandNodeViewModel>) newOperator.Children;

            for (int i = 0; i < newOperator.ChildCount; ++i)
            {
                if (children[i] is OperandPlaceholderNodeViewModel)
                {
                    // The existing node is rebuilt into a fresh view model parented to
                    // newOperator, and the old node is then discarded instead of being moved.
                    var operand = existingOperand.Build();
                    var operatorViewModel = OperandNodeViewModel.Create(operand, scope, newOperator);

                    operatorViewModel.PlaceholderName = children[i].PlaceholderName;
                    
                    children[i].Discard();

                    children[i] = operatorViewModel;

                    existingOperand.Discard();

                    // newOperator takes over the slot name the replaced operand had in its parent.
                    newOperator.PlaceholderName = existingOperand.PlaceholderName;

                    newOperator.RequestDescriptionUpdate();

                    break;
                }
            }
        }

        /// <summary>
        /// Replaces one child with newOperand in the same position; it does nothing when oldOperand
        /// is not a child or newOperand is null.
        /// </summary>
        internal void SwapOperand(OperandNodeViewModel oldOperand, DefinedOperandNodeViewModel newOperand, bool swapOperators)
        {
            var childrenManipulator = (IList<OperandNodeViewModel>) this.Children;
            var index = childrenManipulator.IndexOf(oldOperand);

            if (index >= 0 && newOperand != null)
            {
                if (swapOperators)
                {
                    // When both nodes are operators, the old operator's defined operands are first
                    // carried into the new operator's matching empty slots.
                    SwapOperators(oldOperand as OperatorNodeViewModel, newOperand as OperatorNodeViewModel, this.Scope);
                }

                oldOperand.Discard();

                newOperand.PlaceholderName = oldOperand.PlaceholderName;
                childrenManipulator[index] = newOperand;

                RequestDescriptionUpdate();
            }
        }

        /// <summary>
        /// Only the first min(old, new) slots are compared, and a slot is copied only when the old
        /// one is defined and the new one is a placeholder. Example: old has 3 children, new has 2,
        /// so slots 0 and 1 are checked and slot 2 of the old operator is dropped.
        /// </summary>
        internal static void SwapOperators(OperatorNodeViewModel oldOperator, OperatorNodeViewModel newOperator, ParameterScope scope)
        {
            if (oldOperator == null || newOperator == null)
            {
                return;
            }

            var minimumLength = Math.Min(oldOperator.ChildCount, newOperator.ChildCount);
            var newChildren = (IList<OperandNodeViewModel>) newOperator.Children;
            var oldChildren = (IList<OperandNodeViewModel>) oldOperator.Children;

            for (int i = 0; i < minimumLength; ++i)
            {
                var oldOperandViewModel = oldChildren[i];

                if (oldOperandViewModel is DefinedOperandNodeViewModel && newChildren[i] is OperandPlaceholderNodeViewModel)
                {
                    var oldDefinedViewModel = (DefinedOperandNodeViewModel) oldOperandViewModel;
                    var operand = (Operand) oldDefinedViewModel.Build();
                    var replacementViewModel = OperandNodeViewModel.Create(operand, scope, newOperator);

                    replacementViewModel.PlaceholderName = newChildren[i].PlaceholderName;

                    newChildren[i].Discard();

                    newChildren[i] = replacementViewModel;
                }
            }

            newOperator.RequestDescriptionUpdate();
        }

        /// <summary>
        /// Returns the placeholder that now fills the slot, or null when viewModel is not a child.
        /// </summary>
        internal OperandPlaceholderNodeViewModel RemoveOperand(DefinedOperandNodeViewModel viewModel)
        {
            OperandPlaceholderNodeViewModel result = null;
            var childrenManipulator = (IList<OperandNodeViewModel>) this.Children;
            var index = childrenManipulator.IndexOf(viewModel);

            if (index >= 0)
            {
                viewModel.Discard();

                // The name comes from the operator by index rather than from the removed node, so
                // the placeholder gets the slot's own name.
                var placeholderName = m_operator.GetPlaceholderName(index);

                result = new OperandPlaceholderNodeViewModel(this.Scope, this);

                result.PlaceholderName = placeholderName;
                childrenManipulator[index] = result;

                RequestDescriptionUpdate();
            }

            return result;
        }

        /// <summary>
        /// advance moves the child one place toward the front. Example: fromIndex 2 with advance
        /// gives toIndex 1, while fromIndex 0 with advance gives -1 and throws
        /// InvalidOperationException.
        /// </summary>
        public void MoveOperand(int fromIndex, bool advance)
        {
            var lastChildIndex = this.ChildCount - 1;
            var toIndex = advance ? fromIndex - 1 : fromIndex + 1;

            ArgumentValidator.CheckForIndexOutOfRange(fromIndex, 0, lastChildIndex, "fromIndex");
            if (toIndex < 0 || toIndex > lastChildIndex)
            {
                throw new InvalidOperationException();
            }

            var children = (IList<OperandNodeViewModel>) this.Children;
            var from = children[fromIndex];
            var to = children[toIndex];

            // Because the two indices are adjacent, the remove followed by the insert swaps the
            // two children.
            children.RemoveAt(fromIndex);
            children.Insert(toIndex, from);

            // Names belong to positions, so the two children also swap names and each slot keeps
            // the name it had.
            var fromName = from.PlaceholderName;

            from.PlaceholderName = to.PlaceholderName;
            to.PlaceholderName = fromName;

            RequestDescriptionUpdate();
        }

        #endregion
    }
}
