/*
 * Builds a type-browser category from the data types on connectors in the current project. It
 * gathers the project's entry-point and exit-point types plus the types of every plug and socket
 * on its features, recursing into nested feature groups. The current project comes from the cached
 * "SetCurrentProject" message at construction and from later messages. Each
 * "RefreshTypeBrowserCategoriesIfNecessary" message clears the category and adds one view model
 * per collected type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Contracts;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
	/// <summary>
	/// A type source that contains all ADF types connected to a project connector in the current project.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[ExportService(ServiceType.Both, typeof (ICategorisedTypeSource))]
	internal sealed class CurrentProjectConnectorTypeSource : CategorisedTypeSource
	{
		private IProject m_currentProject;

		#region Import/export

		[ImportingConstructor]
		public CurrentProjectConnectorTypeSource(IAssemblySource assemblySource, IMediator mediator,
		                                         IMostRecentMessageCache cache)
			: base(assemblySource, mediator, cache)
		{
			// Replays the most recent cached message, so a source created after the project was
			// set still knows it.
			SetCurrentProjectInfo message;

			if (cache.GetMostRecentMessage("SetCurrentProject", out message))
			{
				SetCurrentProject(message);
			}
		}

		#endregion

		#region Notification handling

		protected override void Register(IMediator mediator)
		{
			base.Register(mediator);

			mediator.RegisterHandler<SetCurrentProjectInfo>("SetCurrentProject", SetCurrentProject);
			mediator.RegisterHandler<object>("RefreshTypeBrowserCategoriesIfNecessary", Refresh);
		}

		protected override void Deregister(IMediator mediator)
		{
			base.Deregister(mediator);

			mediator.UnregisterHandler<SetCurrentProjectInfo>("SetCurrentProject", SetCurrentProject);
			mediator.UnregisterHandler<object>("RefreshTypeBrowserCategoriesIfNecessary", Refresh);
		}

		private void SetCurrentProject(SetCurrentProjectInfo info)
		{
			m_currentProject = SetCurrentProjectInfo.GetProject(info);
		}

		private void Refresh(object param)
		{
			// Clears before rebuilding so types no longer in the project disappear. A null project
			// yields an empty array and leaves the category empty.
			Clear();

			var types = GetProjectConnectorDataTypes(m_currentProject);

			foreach (Type type in types)
			{
				CreateAndAddViewModel(type);
			}
		}
		#endregion

		#region Category and sequence numbers

		public override string CategoryName
		{
			get { return Resources.TextResources.CurrentProjectConnectorTypeSourceCategoryName; }
		}

		public override int SequenceNumber
		{
			get { return 100; }
		}
		#endregion

		/// <summary>
		/// Does nothing here. Items are added by Refresh from the project's connectors.
		/// </summary>
		protected override void AddItems(Type type)
		{
		}

		private IEnumerable<Type> GetProjectConnectorDataTypes(IProject project)
		{
			if (project == null)
			{
				return new Type[0];
			}

			// The using block disposes the password wrapper once the types are gathered, including
			// when an exception is thrown.
			using (var passwordCoordinator = new PasswordPromptNegater(project.GetPasswordProvider()))
			{
				var projectConnectorDataTypes =
					new HashSet<Type>(GetConnectorDataTypes(project));

				// Entry-point and exit-point types are added even when the password test below
				// rejects the project's features.
				Type type = project.EntryPoint.DataType;

				if (type != null)
				{
					projectConnectorDataTypes.Add(type);
				}

				type = project.ExitPoint.DataType;

				if (type != null)
				{
					projectConnectorDataTypes.Add(type);
				}

				// ToArray materialises the set before the password wrapper is disposed.
				return projectConnectorDataTypes.ToArray();
			}
		}

		/// <summary>
		/// A null group returns an empty set, which ends the recursion for features that are not
		/// groups.
		/// </summary>
		private static IEnumerable<Type> GetConnectorDataTypes(IFeatureGroup group)
		{
			var dataTypes = new HashSet<Type>();

			if (group != null)
			{
				// We only want to retrieve data types for a feature group if
				// we're certain that we would be allowed to assemble it.
				bool aggregateDataTypes = true;
				var project = group as IProject;

				if (project != null)
				{
					// Only a group that is a project is password-tested. A failed test returns no
					// feature types for it, while any other group is always walked.
					aggregateDataTypes = project.TestPassword();
				}

				if (aggregateDataTypes)
				{
					foreach (IFeature feature in group.GetFeatures())
					{
						foreach (Type type in GetConnectorDataTypes(feature))
						{
							dataTypes.Add(type);
						}
					}
				}
			}

			return dataTypes;
		}

		private static IEnumerable<Type> GetConnectorDataTypes(IFeature feature)
		{
			var dataTypes = new HashSet<Type>();
			// Plugs and sockets with a null DataType are skipped, so only real types reach the
			// set.
			IEnumerable<IPlug> plugs = from plug in feature.GetPlugs()
			                           where plug.DataType != null
			                           select plug;

			foreach (Type type in from plug in plugs select plug.DataType)
			{
				dataTypes.Add(type);
			}

			IEnumerable<ISocket> sockets = from socket in feature.GetSockets()
			                               where socket.DataType != null
			                               select socket;

			foreach (Type type in from socket in sockets select socket.DataType)
			{
				dataTypes.Add(type);
			}

			// Now check if this feature is a group and, if so, try and
			// add the data types used by its features as well.
			foreach (var type in GetConnectorDataTypes(feature as IFeatureGroup))
			{
				dataTypes.Add(type);
			}

			return dataTypes;
		}
	}
}
