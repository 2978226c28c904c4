/*
 * Lists the reentrant paths of the current project as selectable rows and lets the user step
 * through them. The paths come from the injected descriptor, using the project carried by
 * "SetCurrentProject": the cached message is read at construction and on "EvaluateReentrantPaths",
 * and each newly arriving message is used as it comes. Each rebuild discards and clears the old
 * rows, then selects the first new one. Moving to the current, previous or next row changes the
 * selection, wrapping at the ends, and sends the row's underlying objects to be panned to, zoomed
 * to or selected according to AutoPanAndZoom and AutoSelect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Extensions;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
	/// <summary>
	/// NonShared creation gives each resolution its own list and its own selection state.
	/// </summary>
	[ExportViewModel("DALLETRA.ViewModel.ReentrantPathSummaryViewModel")]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	internal sealed class ReentrantPathSummaryViewModel : ActionableItemsViewModel
	{
		private IMostRecentMessageCache m_cache;
		private IReentrantPathDescriptor m_descriptor;
		private IGridViewColumnDescriptor[] m_columnSource;
		private GroupFeatureChainViewModel m_selectedItem;

		#region Port From Old 'IPerformableFrame'

		[ImportingConstructor]
		public ReentrantPathSummaryViewModel(IMediator mediator, IMostRecentMessageCache cache, IReentrantPathDescriptor descriptor)
			: base(mediator)
		{
			#region Assuming

			ArgumentValidator.CheckForNullReference(cache, "cache");
			ArgumentValidator.CheckForNullReference(descriptor, "descriptor");

			#endregion

			m_cache = cache;
			m_descriptor = descriptor;
			Title = TextResources.Title_ReentrantPathSummary;
			// The collection must exist before the check below, which clears it and then fills it.
			ReentrantPaths = new SynchronisedObservableCollection<GroupFeatureChainViewModel>();

			// Fills the list at once from the most recently cached project, so rows appear even if
			// no project change message arrives after creation.
			CheckCurrentProjectReentrantPaths();
		}

		protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
		{
			base.AcquireMediatorMessageHandlerInfo(registrar);

			registrar.Add<object>("ShowReentrantPathSummary", Show);
			// "SetCurrentProject" rebuilds the list for the project the message carries, while
			// "EvaluateReentrantPaths" rebuilds it for the most recently cached project.
			registrar.Add<SetCurrentProjectInfo>("SetCurrentProject", CheckReentrantPaths);
			registrar.Add<object>("EvaluateReentrantPaths", CheckCurrentProjectReentrantPaths);
		}

		/// <summary>
		/// Adapter with the object parameter that the mediator handler signature requires; the
		/// parameter itself is ignored.
		/// </summary>
		private void CheckCurrentProjectReentrantPaths(object param)
		{
			CheckCurrentProjectReentrantPaths();
		}

		private void CheckCurrentProjectReentrantPaths()
		{
			IProject project = GetCurrentProject();
			CheckReentrantPaths(project);
		}

		private IProject GetCurrentProject()
		{
			SetCurrentProjectInfo info;
			// Without a cached "SetCurrentProject" message there is no current project, and the
			// rebuild ends with an empty list.
			bool hasMessage = m_cache.GetMostRecentMessage("SetCurrentProject", out info);
			return (hasMessage) ? SetCurrentProjectInfo.GetProject(info) : null;
		}

		private void CheckReentrantPaths(SetCurrentProjectInfo info)
		{
			IProject project = SetCurrentProjectInfo.GetProject(info);
			CheckReentrantPaths(project);
		}

		/// <summary>
		/// A null project leaves the list empty with no selection. Otherwise each path from the
		/// descriptor is added, and the descriptor is handed PerformItemAction as a callback.
		/// </summary>
		private void CheckReentrantPaths(IProject project)
		{
			ICollection<GroupFeatureChainViewModel> paths = ReentrantPaths;

			// Each old row that implements IDiscardable gets Discard before it leaves the list.
			ClearCollection(paths);

			if (project != null)
			{
				IEnumerable<GroupFeatureChainViewModel> rpaths = m_descriptor.IdentifyReentrantPaths(project, PerformItemAction);

				foreach (GroupFeatureChainViewModel path in rpaths)
				{
					paths.Add(path);
				}
			}

			// Selecting the first path gives navigation a starting point; an empty result clears
			// the selection.
			SelectedItem = (ReentrantPaths.Count == 0) ? null : ReentrantPaths.First();
		}

		private static void ClearCollection(ICollection<GroupFeatureChainViewModel> collection)
		{
			// The discardable rows are copied to a list first, so the collection is not enumerated
			// while it is being cleared.
			List<IDiscardable> discardables = collection.OfType<IDiscardable>().ToList();

			discardables.ForEach(d => d.Discard());
			collection.Clear();
		}

		/// <summary>
		/// Gets the <see cref="IGridViewColumnDescriptor"/> collection that
		/// used to initialize <see cref="ActionableItemsViewModel.Columns"/>
		/// </summary>
		public IGridViewColumnDescriptor[] ColumnSource
		{
			get
			{
				// The descriptors are built on first access and reused afterwards.
				if (m_columnSource == null)
				{
					m_columnSource = CreateColumnSource();
				}

				return m_columnSource;
			}
		}

		private IGridViewColumnDescriptor[] CreateColumnSource()
		{
			string headerTemplateName = "GridViewColumnHeaderTemplate";

			// Three columns with widths 200, 80 and 600. The group and protected columns are bound
			// by field name, while the path column is rendered through a cell template instead of
			// a binding field.
			IGridViewColumnDescriptor[] descriptors = new IGridViewColumnDescriptor[3]
			                              	{
			                              		new GridViewColumnDescriptor
			                              			{
			                              				Header = TextResources.ColHeader_Group,
			                              				HeaderTemplateName = headerTemplateName,
			                              				BindingFieldName = "GroupHierarchicalName",
			                              				Width = 200
			                              			}, // ColGroup
			                              		new GridViewColumnDescriptor
			                              			{
			                              				Header = TextResources.ColHeader_Protected,
			                              				HeaderTemplateName = headerTemplateName,
			                              				BindingFieldName = "IsProtectedText",
			                              				Width = 80
			                              			}, // ColProtected
			                              		new GridViewColumnDescriptor
			                              			{
			                              				Header = TextResources.ColHeader_Path,
			                              				HeaderTemplateName = headerTemplateName,
			                              				CellTemplateName = "FeatureChainDataTemplate",
			                              				Width = 600
			                              			} // ColPath
			                              	}; // descriptors

			return descriptors;
		}

		#endregion

		/// <summary>
		/// Gets whether or not any of the item actions can be executed.
		/// </summary>
		protected override bool CanActionItem
		{
			get
			{
				// Actions are available whenever at least one path is listed, whatever the
				// selection.
				return (ReentrantPaths.Count > 0);
			}
		}

		protected override void GoToCurrent()
		{
			GroupFeatureChainViewModel selectedItem = SelectedItem;

			if (selectedItem != null)
			{
				PerformItemAction(selectedItem.UnderlyingObjects);
			}
		}

		/// <summary>
		/// Moves the selection back one row, wrapping from the first row to the last. With rows A,
		/// B and C, B moves to A and A wraps to C. The objects of the new row are then acted on.
		/// </summary>
		protected override void GoToPrevious()
		{
			GroupFeatureChainViewModel selectedItem = SelectedItem;

			if (selectedItem == null)
				return;

			// Copied to a list for index access, because the property is typed only as
			// ICollection.
			var items = ReentrantPaths.ToList();

			if (selectedItem == items.First())
			{
				SelectedItem = items.Last();
			}
			else
			{
				int index = items.IndexOf(selectedItem);
				SelectedItem = items[index - 1];
			}

			PerformItemAction(SelectedItem.UnderlyingObjects);
		}

		/// <summary>
		/// Mirror of GoToPrevious: with rows A, B and C, A moves to B and C wraps to A.
		/// </summary>
		protected override void GoToNext()
		{
			GroupFeatureChainViewModel selectedItem = SelectedItem;

			if (selectedItem == null)
				return;

			var items = ReentrantPaths.ToList();

			if (selectedItem == items.Last())
			{
				SelectedItem = items.First();
			}
			else
			{
				int index = items.IndexOf(selectedItem);
				SelectedItem = items[index + 1];
			}

			PerformItemAction(SelectedItem.UnderlyingObjects);
		}

		private void PerformItemAction(object[] models)
		{
			PerformItemAction(models, Mediator, AutoPanAndZoom, AutoSelect);
		}

		/// <summary>
		/// Picks one message from the two flags. Both set sends "PanZoomAndSelectObjects", pan and
		/// zoom alone sends "PanAndZoomToObjects", and select alone sends "SelectObjects". Neither
		/// flag, or null or empty models, sends nothing.
		/// </summary>
		private static void PerformItemAction(object[] models, IMediator mediator, bool autoPanAndZoom, bool autoSelect)
		{
			if (models == null || models.Length == 0)
				return;

			if (!autoPanAndZoom && !autoSelect)
				return;

			if (autoPanAndZoom)
			{
				if (autoSelect)
				{
					mediator.NotifyColleagues<object[]>("PanZoomAndSelectObjects", models);
					return;
				} // if (autoSelect)
			} // if (autoPanAndZoom)

			// When this point is reached with autoPanAndZoom set, autoSelect must be false.
			if (autoPanAndZoom)
			{
				mediator.NotifyColleagues<object[]>("PanAndZoomToObjects", models);
				return;
			} //if (autoPanAndZoom)

			if (autoSelect)
			{
				mediator.NotifyColleagues<object[]>("SelectObjects", models);
				return;
			} //if (autoSelect)
		}

		public ICollection<GroupFeatureChainViewModel> ReentrantPaths
		{
			get;
			private set;
		} // prop ReentrantPaths

		public GroupFeatureChainViewModel SelectedItem
		{
			get
			{
				return m_selectedItem;
			}
			set
			{
				// SetProperty raises change notification for SelectedItem, so bindings see
				// selection changes made by navigation.
				SetProperty(ref m_selectedItem, value, () => SelectedItem);
			}
		}
	}
}
