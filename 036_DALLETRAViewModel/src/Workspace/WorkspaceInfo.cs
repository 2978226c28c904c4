/*
 * Carries the features, connections and context of a workspace operation, together with a growing
 * list of WorkspaceProperties that callers add one at a time. The single-project constructor wraps
 * the project as the only feature, with no connections and the Persist context, and sets
 * ExcludeContainerWorkspaceProperties.
 */
using System.Collections.Generic;
using DALLETRA.Common;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Workspace
{
	public sealed class WorkspaceInfo
	{
        public WorkspaceInfo(IProject project)
			: this(new IProject[] { project}, new Connection[0], WorkspaceOperationContext.Persist)
		{
			// Only this constructor sets the flag; the general constructor leaves it false.
			ExcludeContainerWorkspaceProperties = true;
		} // ctor

		private List<WorkspaceProperties> m_workspaceProperties = new List<WorkspaceProperties>();

		public WorkspaceInfo(IFeature[] features, Connection[] connections, WorkspaceOperationContext context)
		{
			#region Assuming

			ArgumentValidator.CheckForNullReference(features, "features");
            // Both arrays must be non-null, but empty arrays pass the check.
            ArgumentValidator.CheckForNullReference(connections, "connections"); 

			#endregion

			Features = features;
			Connections = connections;
			Context = context;
		} // ctor

		public bool ExcludeContainerWorkspaceProperties
		{
			get;
			private set;
		} // prop ExcludeContainerWorkspaceProperties

		public IFeature[] Features
		{
			get;
			private set;
		} // prop Features

		public Connection[] Connections
		{
			get;
			private set;
		} // prop Connections

		public WorkspaceOperationContext Context
		{
			get;
			private set;
		} // prop Context

		public void Add(WorkspaceProperties wp)
		{
			#region Assuming

			// A null entry is rejected here, so the list only ever holds non-null properties.
			ArgumentValidator.CheckForNullReference(wp, "wp");

			#endregion

			m_workspaceProperties.Add(wp);
		} // method Add

		public WorkspaceProperties[] WorkspacePropertiesSet
		{
			get
			{
				// Returns a new array on each call. Entries added later do not appear in an array
				// that was already returned.
				return m_workspaceProperties.ToArray();
			} // get
		} // prop WorkspacePropertiesSet
	} // class WorkspaceInfo
}
