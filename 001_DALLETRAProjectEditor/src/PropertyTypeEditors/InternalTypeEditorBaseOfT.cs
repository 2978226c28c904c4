namespace DALLETRA.ProjectEditor.PropertyTypeEditors
{
    /// <summary>
    /// Provides an internal base class for a dialog editor of properties of type
    /// <typeparamref name="T"/>. The editor's template is the one stored under the key
    /// <c>typeof(T)</c> in PropertyEditorTemplates.xaml.
    /// </summary>
    /// <typeparam name="T">The edited type.</typeparam>
    internal class InternalTypeEditorBase<T> : InternalTypeEditorBase
    {
        /// <summary>
        /// Initializes a new instance of <see cref="InternalTypeEditorBase{T}"/>.
        /// </summary>
        public InternalTypeEditorBase()
            : base(typeof(T), typeof(T))
        { }
    }
}
