using System;
using System.Windows;
using DALLETRA.TypeEditor.Wpf;

namespace DALLETRA.ProjectEditor.PropertyTypeEditors
{
    /// <summary>
    /// Provides an internal base class for providing a dialog editor for a property
    /// value.
    /// </summary>
    internal class InternalTypeEditorBase : DALLETRA.TypeEditor.Wpf.TypeEditor
    {
        private static readonly ResourceDictionary s_resources;

        /// <summary>
        /// The dictionary is loaded once per application and shared by every derived editor.
        /// </summary>
        static InternalTypeEditorBase()
        {
            s_resources = new ResourceDictionary();
            // A pack URI into this assembly; renaming the assembly or moving the file breaks every
            // editor.
            s_resources.Source = new Uri("pack://application:,,,/DALLETRA.ProjectEditor;component/Resources/PropertyEditorTemplates.xaml");
        }

        /// <summary>
        /// Initializes a new instance of <see cref="InternalTypeEditorBase"/>.
        /// </summary>
        /// <param name="editedType">Type of the edited.</param>
        /// <param name="templateKey">The template key.</param>
        public InternalTypeEditorBase(Type editedType, object templateKey)
            : base(editedType, templateKey)
        { }
        
        /// <summary>
        /// Gets a resource dictionary that contains the resources used by the type editor.
        /// </summary>
        /// <remarks>
        /// Override this method in derived classes to provide a resource dictionary.
        /// </remarks>
        /// <returns>
        /// A resource dictionary or null if no resources is required.
        /// </returns>
        protected override ResourceDictionary GetResourceDictionary()
        {
            return s_resources;
        }
    }
}
