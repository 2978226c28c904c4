/*
 * Tracks the objects selected for this grid's workspace owner and turns each property edit into
 * one undoable transaction. Mediator messages supply the undo/redo service and the selection
 * provider, and the view model ignores any message addressed to another Owner. The changing
 * command opens a batch and a transaction and stores the targets, old values, new value and
 * property name. The changed or aborted command then exits the batch, commits or aborts, re-reads
 * the selection and clears the stored values. SelectedObject and SelectedObjects exclude each
 * other, and both refresh ObjectName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Windows.Input;

using Cinch;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.Extensions;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TypeEditor.Wpf;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.UndoableActions;
using PropertyTools.Wpf;

namespace DALLETRA.ViewModel
{
	/// <summary>
	/// NonShared makes MEF create a separate instance for each import, so each workspace gets its
	/// own grid state and Owner.
	/// </summary>
	[ExportViewModel("DALLETRA.ViewModel.PropertyGridViewModel")]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	internal class PropertyGridViewModel : WorkspaceViewModelBase
	{
		private ITypeEditorSource m_source;
		private IBatchManager m_manager;
		/// <summary>
		/// m_targets through m_propertyName hold the pending edit from PropertyChangingExecuted
		/// until PropertyChangedExecuted uses them. ClearTransactionObjects resets all four.
		/// </summary>
		private object[] m_targets;
		private object[] m_oldValues;
		private object m_newValue;
		private string m_propertyName;
		/// <summary>
		/// m_undoRedo is the service last set for this Owner. m_transactionalUndoRedo is non-null
		/// only while a transaction is open, and that makes repeated changing events do nothing
		/// until the edit is changed or aborted.
		/// </summary>
		private IUndoRedo m_undoRedo;
		private IUndoRedo m_transactionalUndoRedo;
		/// <summary>
		/// Keeps the last provider so that Refresh and the end of an edit can re-read the selection
		/// without a new message.
		/// </summary>
		private ISelectedObjectsProvider m_currentProvider;
		private object m_selectedObject;
		private object[] m_selectedObjects;
		private string m_objectName;

		#region Construction

		[ImportingConstructor]
		public PropertyGridViewModel(IMediator mediator, ITypeEditorSource source, IMessageBoxHelper helper,
		                             IBatchManager manager)
			: base(mediator)
		{
			ArgumentValidator.CheckForNullReference(source, "source");
			ArgumentValidator.CheckForNullReference(helper, "helper");
			ArgumentValidator.CheckForNullReference(manager, "manager");
			m_source = source;
			MessageBoxHelper = helper;
			m_manager = manager;
			Title = Resources.TextResources.Title_PropertyGrid;

			PropertyChangingCommand = new SimpleCommand<object, EventToCommandArgs>(PropertyChangingExecuted);
			PropertyChangedCommand = new SimpleCommand<object, EventToCommandArgs>(PropertyChangedExecuted);
			PropertyChangeAbortedCommand = new SimpleCommand<object, EventToCommandArgs>(PropertyChangeAborted);
		}

		#endregion

		#region Message handling

		protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
		{
			base.AcquireMediatorMessageHandlerInfo(registrar);

			registrar.Add<object>("ShowPropertyGrid", Show);
			registrar.Add<WorkspaceOwnerInfo<IUndoRedo>>("SetActiveUndoRedoService", SetUndoRedoService);
			// UpdateSelection(WorkspaceOwnerInfo) stores the provider only when the message's
			// owner equals this Owner.
			registrar.Add<WorkspaceOwnerInfo<ISelectedObjectsProvider>>("PropertyGridSelectionChanged",
			                                                            UpdateSelection);
			registrar.Add<object>("RefreshPropertyGrid", Refresh);
		}

		#endregion

		#region Properties

		protected IMessageBoxHelper MessageBoxHelper { get; private set; }
		public ICollection<ITypeEditor> TypeEditors
		{
			get { return m_source.Items; }
		}

		public ICommand PropertyChangingCommand { get; private set; }
		public ICommand PropertyChangedCommand { get; private set; }
		public ICommand PropertyChangeAbortedCommand { get; private set; }

		#endregion

		// Allow custom behaviour to be implemented
		protected virtual void PropertyChangingExecuted(EventToCommandArgs args)
		{
			// Guards against a second changing event opening a nested transaction while one is
			// open.
			if (m_transactionalUndoRedo == null)
			{
				m_transactionalUndoRedo = m_undoRedo;

				if (m_transactionalUndoRedo != null)
				{
					// Enters the batch before the transaction starts. The Exit call in
					// PropertyChangedExecuted or PropertyChangeAborted balances it.
					m_manager.Enter();

					var eventArgs = args.EventArgs as PropertyValueChangingEventArgs;

					// Captures the targets when the edit starts. A single selection becomes a
					// one-element array, and an empty selection gives null.
					m_targets = GetArrayOfSelectedObjects();
					m_oldValues = eventArgs.OldValues;
					m_newValue = eventArgs.NewValue;
					m_propertyName = eventArgs.PropertyName;

					string description =
						string.Format(
						              Resources.TextResources.UndoableAction_ChangePropertyValue,
						              eventArgs.DisplayName);

					m_transactionalUndoRedo.StartTransaction(description);
				}
			}
		}

		private object[] GetArrayOfSelectedObjects()
		{
			if (SelectedObjects != null)
			{
				return SelectedObjects;
			}

			if (SelectedObject != null)
			{
				return new[] {SelectedObject};
			}

			return null;
		}

		/// <summary>
		/// Exits the batch first, then adds one undoable action for all targets inside the
		/// transaction, then commits. After that it reloads the selection so the grid shows the new
		/// values.
		/// </summary>
		private void PropertyChangedExecuted(EventToCommandArgs args)
		{
			m_transactionalUndoRedo = m_undoRedo;

			if (m_transactionalUndoRedo != null)
			{
				m_manager.Exit();
				m_transactionalUndoRedo.Add(new ChangePropertyValueUndoableAction(m_targets, m_oldValues, m_newValue,
				                                                                  m_propertyName));
				m_transactionalUndoRedo.CommitTransaction(true);

				UpdateSelection(m_currentProvider);
				ClearTransactionObjects();
			}

			// Sent whether or not an undo/redo service is set, so listeners hear about every
			// completed change.
			Mediator.NotifyColleagues<object>("PropertyValueChanged", Owner);
		}

		private void PropertyChangeAborted(EventToCommandArgs args)
		{
			// The cancellation message box is shown before the transaction is aborted and the
			// batch is exited.
			IssuePropertyChangeOperationCancelledMessage();
			m_transactionalUndoRedo = m_undoRedo;

			if (m_transactionalUndoRedo != null)
			{
				m_manager.Exit();
				m_transactionalUndoRedo.AbortTransaction();

				UpdateSelection(m_currentProvider);
				ClearTransactionObjects();
			}
		}

		protected virtual void IssuePropertyChangeOperationCancelledMessage()
		{
			string caption = Resources.TextResources.MessageBox_Caption_PropertyGrid;
			string messageBoxText = Resources.TextResources.MessageBox_Text_PropertyChangeOperationCancelled;

			// Show the dialog box.
			MessageBoxHelper.Show("MessageBox_Info_Ok", caption, messageBoxText);
		}

		private void ClearTransactionObjects()
		{
			m_transactionalUndoRedo = null;
			m_targets = null;
			m_oldValues = null;
			m_newValue = null;
			m_propertyName = null;
		}


		private void SetUndoRedoService(WorkspaceOwnerInfo<IUndoRedo> info)
		{
			if (Owner == info.Owner)
			{
				m_undoRedo = info.Data;
			}
		}

		private void UpdateSelection(WorkspaceOwnerInfo<ISelectedObjectsProvider> info)
		{
			if (Owner == info.Owner)
			{
				m_currentProvider = info.Data;
				UpdateSelection(m_currentProvider);
			}
		}

		private void UpdateSelection(ISelectedObjectsProvider provider)
		{
			// A null provider clears the selection, which also sets ObjectName to an empty string.
			SelectedObjects = (provider == null) ? null : provider.GetSelectedObjects();
		}

		private void Refresh(object owner)
		{
			// A null owner refreshes every property grid. Otherwise only the grid whose Owner
			// matches refreshes.
			if ((owner == null) || (Owner == owner))
			{
				UpdateSelection(m_currentProvider);
			}
		}

		public object SelectedObject
		{
			get { return m_selectedObject; }
			set
			{
				try
				{
					// The other selection is cleared only when SetProperty reports a change. Any
					// exception from setting or notifying is swallowed, and the name is still
					// updated.
					if (SetProperty(ref m_selectedObject, value, () => SelectedObject))
					{
						if (m_selectedObjects != null)
						{
							m_selectedObjects = null;
							OnPropertyChanged(() => SelectedObjects);
						}
					}
				}
				catch
				{
				}

				// Runs even when the value did not change, so ObjectName is recomputed on every
				// assignment.
				UpdateNameOfSelectedObject();
			}
		}

		public object[] SelectedObjects
		{
			get { return m_selectedObjects; }
			set
			{
				try
				{
					if (SetProperty(ref m_selectedObjects, value, () => SelectedObjects))
					{
						if (m_selectedObject != null)
						{
							m_selectedObject = null;
							OnPropertyChanged(() => SelectedObject);
						}
					}
				}
				catch
				{
				}

				UpdateNameOfSelectedObject();
			}
		}

		/// <summary>
		/// The multiple selection takes precedence. A one-element array gives that object's type
		/// name, two or more objects give the Various text, and an empty array gives an empty
		/// string. For example, three selected objects show Various.
		/// </summary>
		private void UpdateNameOfSelectedObject()
		{
			string newObjectName = string.Empty;
			var singleSelection = SelectedObject;
			var multipleSelection = SelectedObjects;

			if (multipleSelection != null)
			{
				if (multipleSelection.Length == 1)
				{
					newObjectName = GetObjectName(multipleSelection[0]);
				}
				else if (multipleSelection.Length > 1)
				{
					newObjectName = Resources.TextResources.Various;
				}
			}
			else if (singleSelection != null)
			{
				newObjectName = GetObjectName(singleSelection);
			}

			ObjectName = newObjectName;
		}

		private string GetObjectName(object obj)
		{
			return (obj == null) ? string.Empty : obj.GetType().GetUserFriendlyName(true);
		}

		public string ObjectName
		{
			get { return m_objectName; }
			private set { SetProperty(ref m_objectName, value, () => ObjectName); }
		}

		/// <summary>
		/// Empty overrides, so these base-class hooks do nothing for the property grid itself.
		/// </summary>
		protected override void UpdatePropertyGrid()
		{
		}

		protected override void SetActiveUndoRedoService()
		{
		}
	}
}
