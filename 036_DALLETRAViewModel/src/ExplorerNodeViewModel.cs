/*
 * Base for explorer tree nodes that wrap a model object and share rename, delete and highlight
 * behaviour. Nodes talk to the rest of the application through the mediator: they listen for
 * "ProjectRunning" to toggle renaming, and send "OpenFeatureGroupView" and "PanAndZoomToObject"
 * messages when highlighted. Child collections are shown through a view sorted first by category
 * sequence number, then by name. The handler registered in the constructor is removed in
 * OnDiscarding, so a discarded node stops reacting to run-state changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Data;
using System.Windows.Input;
using Cinch;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.MvvmCore.MenuItemProxies;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;


namespace DALLETRA.ViewModel
{
	public abstract class ExplorerNodeViewModel
		: TreeViewItemViewModel<ExplorerNodeViewModel>, IRenamable
	{
		private static readonly ContextMenuProxy s_contextMenuSource;

		public abstract int CategorySequenceNumber { get; }
		public abstract string Name { get; set; }
		public abstract string ImageName { get; }

		protected abstract void HighlightTarget();
		public abstract bool CanDelete { get; }
		internal abstract void PerformDeletionOnModel(IUndoableActionAdder adder);

		/// <summary>
		/// One context menu holding the rename and delete entries is built once and shared by every
		/// node that does not override ContextMenuSource.
		/// </summary>
		static ExplorerNodeViewModel()
		{
			s_contextMenuSource = new ContextMenuProxy();
			ICollection<MenuItemProxy> collection = s_contextMenuSource.Collection;
			collection.Add(new MenuItemEntry("RenameProjectComponentMenuItem"));
			collection.Add(new MenuItemEntry("DeleteMenuItem"));
		}

		// For use at design-time
		protected ExplorerNodeViewModel()
			: base(null)
		{
		}

		protected internal ExplorerNodeViewModel(
			object model,
			ExplorerNodeViewModel parent,
			INameChanger nameChanger,
			IMediator mediator,
			IMessageBoxHelper helper)
			: base(parent)
		{
			// The model and the three services are required; the parameterless design-time
			// constructor skips these checks and leaves them null.
			ArgumentValidator.CheckForNullReference(model, "model");
			ArgumentValidator.CheckForNullReference(nameChanger, "nameChanger");
			ArgumentValidator.CheckForNullReference(mediator, "mediator");
			ArgumentValidator.CheckForNullReference(helper, "helper");

			NameChanger = nameChanger;
			Mediator = mediator;
			Helper = helper;

			// Renaming is blocked while the project runs, because SetCanRename inverts the flag
			// carried by the message.
			mediator.RegisterHandler<bool>("ProjectRunning", SetCanRename);

			Model = model;
			HighlightTargetOnDoubleClickCommand = new SimpleCommand<object, EventToCommandArgs>(HighlightFeatureOnDoubleClick);
			HighlightTargetCommand = new RelayCommand(HighlightTarget);
		}

		public object Model { get; private set; }

		protected INameChanger NameChanger { get; private set; }
		protected IMediator Mediator { get; private set; }
		protected IMessageBoxHelper Helper { get; private set; }

		protected void ShowNameInUseMessage()
		{
			string caption = TextResources.MessageBox_Caption_Explorer;
			string text = TextResources.MessageBox_Text_NameInUse;

			Helper.Show("MessageBox_Info_Ok", caption, text);
		}

		protected override ICollectionView CreateCollectionView(ICollection<ExplorerNodeViewModel> collection)
		{
			var source = new CollectionViewSource { Source = collection };

			// Sort keys are property names resolved by the view at run time, so renaming either
			// property silently drops that ordering. Example: nodes "b" and "a" in category 1 and
			// "z" in category 0 are shown as z, a, b.
			source.SortDescriptions.Add(new SortDescription("CategorySequenceNumber", ListSortDirection.Ascending));
			source.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

			return source.View;
		}

		#region CanRename Property

		private void SetCanRename(bool projectIsRunning)
		{
			CanRename = !projectIsRunning;
		}

		public bool CanRename
		{
			get
			{
				return m_canRename;
			}
			private set
			{
				SetProperty(ref m_canRename, value,
					() => CanRename);
			}
		}

		/// <summary>
		/// Starts as true, so renaming is allowed until a "ProjectRunning" message says otherwise.
		/// </summary>
		private bool m_canRename = true;

		#endregion

		/// <summary>
		/// Only switches the node into rename mode; the new name is applied later through the Name
		/// setter.
		/// </summary>
		public void Rename()
		{
			if (CanRename)
			{
				IsInRenameMode = true;
			}
		}

		public bool IsInRenameMode
		{
			get
			{
				return m_isInRenameMode;
			}
			set
			{
				SetProperty(ref m_isInRenameMode, value,
					() => IsInRenameMode);
			}
		}

		private bool m_isInRenameMode;

		#region HighlightTarget Command

		public ICommand HighlightTargetOnDoubleClickCommand { get; private set; }

		private void HighlightFeatureOnDoubleClick(EventToCommandArgs args)
		{
			var e = args.EventArgs as MouseButtonEventArgs;
			// The command can fire on each click; only the second click of a double click
			// highlights, and a single click does nothing here.
			if (e.ClickCount == 2)
			{
				HighlightTarget();
			}
		}

		public ICommand HighlightTargetCommand { get; private set; }

		/// <summary>
		/// Adapter that lets the parameterless abstract HighlightTarget serve as a relay command
		/// action; the parameter is ignored.
		/// </summary>
		private void HighlightTarget(object param)
		{
			HighlightTarget();
		}

		#endregion

		protected void OpenFeatureGroupView(IFeatureGroup group)
		{
			Mediator.NotifyColleagues("OpenFeatureGroupView", group);
		}

		protected void PanAndZoomToModelObject()
		{
			Mediator.NotifyColleagues("PanAndZoomToObject", Model);
		}
		
		#region IContextMenuProvider Members

		public virtual ContextMenuProxy ContextMenuSource
		{
			get
			{
				return s_contextMenuSource;
			}
		}

		#endregion

		protected override void OnDiscarding()
		{
			base.OnDiscarding();

			// Unregisters the same method group that was registered so the mediator can match and
			// drop the handler.
			Mediator.UnregisterHandler<bool>("ProjectRunning", SetCanRename);
		}
	}
}
