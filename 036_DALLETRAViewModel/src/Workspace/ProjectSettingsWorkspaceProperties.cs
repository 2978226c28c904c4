using System;
using System.Linq;
using DALLETRA.Common;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Reference;

namespace DALLETRA.ViewModel.Workspace
{
	/// <summary>
	/// A workspace properties subtype appropriate for project settings.
	/// </summary>
	[Serializable]
	internal sealed class ProjectSettingsWorkspaceProperties : WorkspaceProperties
	{
		// Represents the name of the placeholder (which is actually the project name).
		private string m_projectName;

		// The project settings are represented here for saving or restoring the state of a project settings view.
		#region Properties

		/// <summary>
		/// Gets the project name.
		/// </summary>
		/// <value>The project name.</value>
		public string ProjectName
		{
			get { return m_projectName; }
			private set { m_projectName = value; }
		}

		private CommaSeparableString m_startupData;

		/// <summary>
		/// Gets or sets the startup data.
		/// </summary>
		/// <value>The startup data.</value>
		public CommaSeparableString StartupData
		{
			get { return m_startupData; }
			set { m_startupData = value; }
		}

		private bool m_enableVisualFeedback;

		/// <summary>
		/// Gets or sets a value indicating whether [enable visual feedback].
		/// </summary>
		/// <value>
		/// <see langword="true"/> if [enable visual feedback]; otherwise, <see langword="false"/>.
		/// </value>
		public bool EnableVisualFeedback
		{
			get { return m_enableVisualFeedback; }
			set { m_enableVisualFeedback = value; }
		}
		#endregion
    
		/// <summary>
		/// Constructs a new ProjectSettingsWorkspaceProperties instance given a subject.
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="subject"/> is <see langword="null"/>.</exception>
		public ProjectSettingsWorkspaceProperties(IProject subject) : base(subject, subject)
		{
			// The name is recorded so a later restore can find the same project again by name,
			// since the subject instance itself may not survive.
			ProjectName = subject.Name;
		}

		/// <inheritdoc/>
		protected override WorkspacePropertiesHydrationResult ExtractSubject(IFeatureGroup placeholder, out object subject)
		{
			// Validate placeholder as a project.
			var project = placeholder as IProject;
			// A placeholder that is not a project leaves the result pending, while a project with
			// a different name is rejected; the order of the two checks below keeps those cases
			// apart.
			subject = project != null && project.Name == ProjectName ? project : null;

			if (project == null)
				return WorkspacePropertiesHydrationResult.Pending;

			if (subject == null)
				return WorkspacePropertiesHydrationResult.NotRecognised;

			return WorkspacePropertiesHydrationResult.Hydrated;
		}

		/// <inheritdoc/>
		protected override WorkspacePropertiesHydrationResult ExtractSubject(
			IFeature[] features, ConnectorPair[] connectorPairs, out object subject)
		{
			// When several projects share the name, only the first one in array order is used.
			var project = features.OfType<IProject>().FirstOrDefault(p => p.Name == ProjectName);
			subject = project;

			return project == null
			       	? WorkspacePropertiesHydrationResult.NotRecognised
			       	: WorkspacePropertiesHydrationResult.Hydrated;
		}

		/// <inheritdoc/>
		public override void PlaceholderNameChanged(string name)
		{
			base.PlaceholderNameChanged(name);
			// Keeping the stored name in step with a rename stops a later restore from reporting
			// the renamed project as not recognised.
			ProjectName = name;
		}

		/// <inheritdoc/>
		public override bool Matches(WorkspaceProperties other)
		{
			var otherProject = other as ProjectSettingsWorkspaceProperties;
			// Two instances match when they point at the same live subject, or, failing that, when
			// their project names are equal, so matching still works before hydration while the
			// subject is null.
			return otherProject != null && (otherProject.Subject != null && otherProject.Subject == Subject ||
			                                otherProject.ProjectName == ProjectName);
		}
	}
}
