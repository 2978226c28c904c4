using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DALLETRA.TypeEditor.Wpf
{
    /// <summary>
    /// The one type-editor source of the application: every <see cref="ITypeEditor"/> exported
    /// through MEF.
    /// </summary>
    [Export(typeof(ITypeEditorSource))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class TypeEditorSource : ITypeEditorSource
    {
        private readonly List<ITypeEditor> m_items = new List<ITypeEditor>();

        [ImportMany(typeof(ITypeEditor), AllowRecomposition = true)]
        public ICollection<ITypeEditor> Items
        {
            get { return m_items; }
        }
    }
}
