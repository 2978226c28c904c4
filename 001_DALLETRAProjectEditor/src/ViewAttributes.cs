using System;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Names the view model a view is made for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ExportViewForAttribute : Attribute
    {
        public ExportViewForAttribute(Type viewModelType)
        {
            ViewModelType = viewModelType;
        }

        public Type ViewModelType { get; private set; }
    }

    /// <summary>
    /// Marks a view shown as a window, and which one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ExportAsWindowAttribute : Attribute
    {
        public ExportAsWindowAttribute(WorkspaceWindowViews view)
        {
            View = view;
        }

        public WorkspaceWindowViews View { get; private set; }
    }

    /// <summary>
    /// Marks a view shown as dockable content.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ExportAsDockableContentAttribute : Attribute
    {
    }

    /// <summary>
    /// Says which dockable content a view is.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class DockableContentMetadataAttribute : Attribute
    {
        public DockableContentMetadataAttribute(WorkspaceDockableContentViews view)
        {
            View = view;
        }

        public WorkspaceDockableContentViews View { get; private set; }
    }

    /// <summary>
    /// The views shown as windows.
    /// </summary>
    public enum WorkspaceWindowViews
    {
        OperationDialogueView,
        UserSettingsWindow,
        FilterManagementWindowView
    }

    /// <summary>
    /// The views shown as dockable content.
    /// </summary>
    public enum WorkspaceDockableContentViews
    {
        ExplorerView,
        FeatureTrayView
    }
}

namespace DALLETRA.ProjectEditor.DesignTime
{
    /// <summary>
    /// Names the view model a view shows in a designer.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class DesignExportViewForAttribute : Attribute
    {
        public DesignExportViewForAttribute(Type viewModelType)
        {
            ViewModelType = viewModelType;
        }

        public Type ViewModelType { get; private set; }
    }
}
