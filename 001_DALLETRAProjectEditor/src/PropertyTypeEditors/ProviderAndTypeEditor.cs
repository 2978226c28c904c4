using DALLETRA.ResourceProvision;
using System.ComponentModel.Composition;
using System.Windows;

namespace DALLETRA.ProjectEditor.PropertyTypeEditors
{
    /// <summary>
    /// Provides a dialog editor for a provider and type.
    /// </summary>
    [Export(typeof(DALLETRA.TypeEditor.Wpf.ITypeEditor))]
    internal sealed class ProviderAndTypeEditor : InternalTypeEditorBase<ProviderAndType>
    {
        /// <summary>
        /// Initializes a new instance of <see cref="ProviderAndTypeEditor"/>.
        /// </summary>
        public ProviderAndTypeEditor()
        { }
    }
}
