/*
 * Wraps one operand of a math expression as a tree-view node, with its display text, a lazily
 * built description and drag-and-drop commands. The two Create factories pick the concrete node
 * type by testing the operator, literal, constant and parameter families in that order. A
 * description change climbs the tree: each node with a parent asks that parent to rebuild its own
 * description, and the root passes the final text to SetRepresentation. Dropping a template builds
 * a fresh node with this node's scope and parent. At the root it goes to the ReplaceRoot callback;
 * otherwise the parent operator swaps it in or inserts it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Cinch;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using OperationExecutionArbiter = DALLETRA.MvvmCore.OperationExecutionArbiter;

namespace DALLETRA.ViewModel
{
	public abstract class OperandNodeViewModel : TreeViewItemViewModel<OperandNodeViewModel>
	{
		private string m_placeholderName;
		private string m_displayName;
		private string m_description;

        public abstract string GetDescription();

        /// <summary>
        /// Without a parent the node is a tree root, so IsPlaceholderContent is false and
        /// description changes go to SetRepresentation.
        /// </summary>
        protected OperandNodeViewModel(MathExpressions.ParameterScope scope)
            : this(scope, null)
		{ }

		protected OperandNodeViewModel(MathExpressions.ParameterScope scope, OperatorNodeViewModel parent)
            : base(parent)
		{
            Scope = scope;
			// The commands are built once here and never replaced, because their setters are
			// private.
			CreateCommands();
		}

        protected MathExpressions.ParameterScope Scope
        { private set; get; }

		private void CreateCommands()
		{
			SelectCommand = new RelayCommand(o => IsSelected = true);
			DragOverOperandNodeCommand = new SimpleCommand<object, EventToCommandArgs>(DragOverOperandNodeCommandExecuted);
			DropOperandNodeCommand = new SimpleCommand<object, EventToCommandArgs>(DropOperandNodeCommandExecuted);
		}

        /// <summary>
        /// Builds a new, empty node for a dragged template. The first family that template.Type is
        /// assignable to decides the node class.
        /// </summary>
        internal static OperandNodeViewModel Create(OperandTemplateViewModel template, MathExpressions.ParameterScope scope, OperatorNodeViewModel parent = null)
		{
            Type basetype = typeof(MathExpressions.Operand);
			// A template type outside Operand is rejected here. An Operand subtype outside all
			// four families reaches the final throw instead.
			if (!basetype.IsAssignableFrom(template.Type))
			{
				throw new InvalidOperationException(string.Format("The supplied type must be assignable to {0}.", basetype.FullName));
			}

			OperandNodeViewModel viewModel;

			Type type = template.Type;
			string displayName = template.DisplayName;
			if (typeof(MathExpressions.Operator).IsAssignableFrom(type))
			{
                viewModel = new OperatorNodeViewModel(type, displayName, scope, parent);
			}
			else if (typeof(MathExpressions.Literal).IsAssignableFrom(type))
			{
                viewModel = new LiteralNodeViewModel(displayName, scope, parent);
			}
			else if (typeof(MathExpressions.Constant).IsAssignableFrom(type))
			{
                viewModel = new ConstantNodeViewModel(type, displayName, scope, parent);
			}
			else if (typeof(MathExpressions.Parameter).IsAssignableFrom(type))
			{
                viewModel = new ParameterNodeViewModel(type, displayName, scope, parent);
			}
			else
			{
				throw new InvalidOperationException();
			}

			return viewModel;
		}

        /// <summary>
        /// Wraps an existing operand using the same family order as the template overload. A null
        /// operand matches no `is` test and so ends in the InvalidOperationException.
        /// </summary>
        internal static OperandNodeViewModel Create(MathExpressions.Operand op, MathExpressions.ParameterScope scope, OperatorNodeViewModel parent = null)
        {
            OperandNodeViewModel viewModel;

            if (op is MathExpressions.Operator)
            {
                viewModel = new OperatorNodeViewModel((MathExpressions.Operator)op, scope, parent);
            }
            else if (op is MathExpressions.Literal)
            {
                viewModel = new LiteralNodeViewModel((MathExpressions.Literal)op, scope, parent);
            }
            else if (op is MathExpressions.Constant)
            {
                viewModel = new ConstantNodeViewModel((MathExpressions.Constant)op, scope, parent);
            }
            else if (op is MathExpressions.Parameter)
            {
                viewModel = new ParameterNodeViewModel((MathExpressions.Parameter)op, scope, parent);
            }
            else
            {
                throw new InvalidOperationException();
            }

            return viewModel;
        }

		public new OperatorNodeViewModel Parent
		{
			get { return (OperatorNodeViewModel)base.Parent; }
			protected set { base.Parent = value; }
		}

		public string PlaceholderName
		{
			get { return m_placeholderName; }
			internal set { SetProperty(ref m_placeholderName, value, () => PlaceholderName); }
		}

		/// <summary>
		/// True only while the node sits under a parent operator.
		/// </summary>
		public bool IsPlaceholderContent { get { return Parent != null; } }

		public string DisplayName
		{
			get { return m_displayName; }
			protected set { SetProperty(ref m_displayName, value, () => DisplayName); }
		}

		public void RequestDescriptionUpdate() { Description = GetDescription(); }

		public string Description
		{
			// The first read computes and caches the description. If GetDescription returns null,
			// nothing is cached and the next read calls it again.
			get { return (m_description = m_description ?? GetDescription()); }
			protected set
			{
				// Propagation runs only when SetProperty reports a change. For a leaf under a root
				// operator, the leaf asks the root to recompute, and the root's setter then calls
				// SetRepresentation.
				if (SetProperty(ref m_description, value, () => Description))
				{
					var parentNode = Parent;
					if (parentNode == null)
					{
						// The delegate is copied to a local before the null check, so clearing it,
						// as OnDiscarding does, cannot leave a null between the check and the
						// call.
						var setter = SetRepresentation;
						if (setter != null)
							setter(value);
					}
					else
					{
						parentNode.RequestDescriptionUpdate();
					}
				}
			}
		}

		#region SelectCommand

		public ICommand SelectCommand { get; private set; }

		#endregion

		#region DragOverOperandNodeCommand

		public ICommand DragOverOperandNodeCommand { get; private set; }

		private void DragOverOperandNodeCommandExecuted(EventToCommandArgs args)
		{
			var e = args.EventArgs as DragEventArgs;

			OperandTemplateViewModel data;
			e.Effects = GetDragDropEffects(e, out data);
			// The event is marked handled so WPF does not pass it on to other handlers.
			e.Handled = true;
		}

		/// <summary>
		/// Returns None without template data. An Operator template over any node that is not a
		/// placeholder gives Copy with Ctrl held and Move otherwise. Every other template gives
		/// Move. Example: dragging an operator with Ctrl over a literal gives Copy, which later
		/// becomes an insert.
		/// </summary>
		private DragDropEffects GetDragDropEffects(DragEventArgs e, out OperandTemplateViewModel data)
		{
			data = e.Data.GetData(typeof(OperandTemplateViewModel)) as OperandTemplateViewModel;
			
			if (data == null)
			{
				return DragDropEffects.None;
			}
			else if (typeof(MathExpressions.Operator).IsAssignableFrom(data.Type) && !(this is OperandPlaceholderNodeViewModel))
			{
				return CtrlKeyPressed(e) ? DragDropEffects.Copy : DragDropEffects.Move;
			}

			return DragDropEffects.Move;
		}

		private static bool CtrlKeyPressed(DragEventArgs e)
		{
			// Tests the ControlKey flag inside the combined KeyStates bit mask.
			return (e.KeyStates & DragDropKeyStates.ControlKey) > 0;
		}

		#endregion

		#region DropOperandNodeCommand

		public ICommand DropOperandNodeCommand { get; private set; }

		private void DropOperandNodeCommandExecuted(EventToCommandArgs args)
		{
			var e = args.EventArgs as DragEventArgs;

			try
			{
				OperandTemplateViewModel data;
				// Copy and Move both build the new node the same way; they differ only in the
				// insert flag passed to Drop.
				switch (GetDragDropEffects(e, out data))
				{
					case DragDropEffects.None:
						e.Effects = DragDropEffects.None;
						break;
					case DragDropEffects.Move:
                        var move = Create(data, Scope, Parent);
						e.Effects = Drop(move, false);
						break;
					case DragDropEffects.Copy:
                        var copy = Create(data, Scope, Parent);
						e.Effects = Drop(copy, true);
						break;
				}
			}
			finally
			{
				// The finally block marks the event handled even when Create throws for an
				// unsupported template.
				e.Handled = true;
			}
		}

		/// <summary>
		/// At the root, the node is passed to ReplaceRoot and the result is Move, or None if no
		/// callback is set. Below the root, the new node must be a DefinedOperandNodeViewModel, or
		/// nothing changes and None is returned. If the drop goes through, the new node becomes
		/// selected.
		/// </summary>
		private DragDropEffects Drop(OperandNodeViewModel viewModel, bool insert)
		{
			var definedOperand = viewModel as DefinedOperandNodeViewModel;
			var parentNode = Parent;
			if (parentNode == null)
			{
				var replaceRootCallback = ReplaceRoot;
				if (replaceRootCallback != null)
				{
					replaceRootCallback(viewModel, insert, true);
				}

				return replaceRootCallback == null ? DragDropEffects.None : DragDropEffects.Move;
			}
			else if (definedOperand == null)
			{
				return DragDropEffects.None;
			}

			if (insert)
			{
				// On the drop path, insert is true only for Operator templates, so the new node is
				// an OperatorNodeViewModel here.
				parentNode.InsertOperand(this as DefinedOperandNodeViewModel, definedOperand as OperatorNodeViewModel);
			}
			else
			{
				parentNode.SwapOperand(this, definedOperand, true);
			}

			definedOperand.IsSelected = true;
			return DragDropEffects.Move;
		}

		/// <summary>
		/// Runs the same logic as a drop, but throws away the resulting effect.
		/// </summary>
		public void Replace(OperandNodeViewModel viewModel, bool insert)
		{
			Drop(viewModel, insert);
		}

		/// <summary>
		/// The arguments are the new node, the insert flag, and a third flag that Drop always
		/// passes as true.
		/// </summary>
		internal Action<OperandNodeViewModel, bool, bool> ReplaceRoot { get; set; }
		internal Action<string> SetRepresentation { get; set; }

		#endregion

		protected override void OnDiscarding()
		{
			base.OnDiscarding();

			// Prevent returned delegates from holding strong reference.
			ReplaceRoot = null;
			SetRepresentation = null;
		}
	}
}
