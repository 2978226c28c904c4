using System;
using System.Windows;

namespace DALLETRA.TypeEditor.Wpf
{
    /// <summary>
    /// A type editor whose template is a resource: the <see cref="DataTemplate"/> stored under
    /// the template key in the editor's resource dictionary.
    /// </summary>
    public class TypeEditor : ITypeEditor
    {
        private readonly Type m_editedType;
        private readonly object m_templateKey;
        private DataTemplate m_editorTemplate;

        public TypeEditor(Type editedType, object templateKey)
        {
            m_editedType = editedType;
            m_templateKey = templateKey;
        }

        public Type EditedType
        {
            get { return m_editedType; }
        }

        /// <summary>
        /// Gets the template, looked up on first use (so derived classes are fully constructed
        /// before <see cref="GetResourceDictionary"/> is called). Null when no template is stored
        /// under the key.
        /// </summary>
        public DataTemplate EditorTemplate
        {
            get
            {
                if (m_editorTemplate == null)
                {
                    ResourceDictionary resources = GetResourceDictionary();
                    if (resources != null)
                        m_editorTemplate = resources[m_templateKey] as DataTemplate;
                }
                return m_editorTemplate;
            }
        }

        /// <summary>
        /// Gets a resource dictionary that contains the resources used by the type editor.
        /// </summary>
        /// <remarks>
        /// Override this method in derived classes to provide a resource dictionary.
        /// </remarks>
        /// <returns>
        /// A resource dictionary or null if no resources is required.
        /// </returns>
        protected virtual ResourceDictionary GetResourceDictionary()
        {
            return null;
        }
    }
}
