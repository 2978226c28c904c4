using System.Collections.Generic;

namespace DALLETRA.TypeEditor.Wpf
{
    /// <summary>
    /// Supplies the type editors available to the property grids.
    /// </summary>
    public interface ITypeEditorSource
    {
        ICollection<ITypeEditor> Items { get; }
    }
}
