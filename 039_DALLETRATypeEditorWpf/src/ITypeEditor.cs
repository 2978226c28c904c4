using System;
using System.Windows;

namespace DALLETRA.TypeEditor.Wpf
{
    /// <summary>
    /// An editor the property grid uses for every property of one type.
    /// </summary>
    public interface ITypeEditor
    {
        /// <summary>
        /// Gets the type of the properties this editor edits.
        /// </summary>
        Type EditedType { get; }

        /// <summary>
        /// Gets the template that shows and edits a value of <see cref="EditedType"/>.
        /// </summary>
        DataTemplate EditorTemplate { get; }
    }
}
