using DALLETRA.TransformFramework.Features.DataManipulation;
using System.ComponentModel.Composition;
using System.Windows;

namespace DALLETRA.ProjectEditor.PropertyTypeEditors
{
    /// <summary>
    /// Provides a dialog editor for project parameters.
    /// </summary>
    [Export(typeof(DALLETRA.TypeEditor.Wpf.ITypeEditor))]
    internal sealed class ProjectParameterCollectionTypeEditor : InternalTypeEditorBase<ProjectParameterCollection>
    {
        /// <summary>
        /// Initializes a new instance of <see cref="ProjectParameterCollectionTypeEditor"/>.
        /// </summary>
        public ProjectParameterCollectionTypeEditor()
        { }
    }
}
