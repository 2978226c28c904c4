namespace DALLETRA.ViewModel.Reference
{
    /// <summary>
    /// Defines the various reasons that <see cref="ApplicationState.ExecuteIfProjectEditable"/>
    /// may be called. Different operations on a project at different times will require different
    /// actions, and the enumeration members are used to delineate this.
    /// </summary>
    internal enum ProjectJustification
    {
        /// <summary>
        /// Reason passed when a project is created.
        /// </summary>
        NewProject,
        /// <summary>
        /// Reason passed when the project's type changes.
        /// </summary>
        ChangedProjectType
    }
}
