using System.ComponentModel.Composition;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Contracts;
using DALLETRA.ViewModel.Reference;
using DALLETRA.TransformFramework.Features.Utilities;



namespace DALLETRA.ViewModel
{
	sealed class ParameterSourceViewModel : MediatorViewModel
	{
		private IProject m_project;

		private string m_name;
		#region Constructors
		/// <summary>
		/// Instantiate an instance of this class with the supplied project.
		/// </summary>
		/// <param name="project">
		/// The project on which this set of properties is focused.
		/// </param>
		public ParameterSourceViewModel(IProject project, IMediator mediator) : base(mediator)
		{
			ArgumentValidator.CheckForNullReference(project, "project");

			m_project = project;

			// Set the hierarchical name property based on the project's name
			UpdateName();
		}

		protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
		{
			base.AcquireMediatorMessageHandlerInfo(registrar);

			// This fires for a rename of any feature. UpdateName filters for the relevant ones.
			registrar.Add<FeatureNameChangeInfo>("FeatureNameChanged", UpdateName);
		}

		private void UpdateName(FeatureNameChangeInfo info)
		{
			IProject project = info.Feature as IProject;

			// The hierarchical name includes the ancestors' names, so a rename of this project or
			// of any ancestor must refresh it.
			if (project != null && m_project.IsOrIsDescendantOf(project))
			{
				UpdateName();
			}
		}

		private void UpdateName()
		{
			Name = m_project.GetHierarchicalName().ToString();
		}
		#endregion

		#region Parameters
		public IProject Project
		{
			get
			{
				return m_project;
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
				SetProperty(ref m_name, value, () => Name);
			}
		}
		#endregion
	}
}
