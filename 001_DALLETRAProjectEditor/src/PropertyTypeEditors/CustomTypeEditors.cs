using System.ComponentModel.Composition;
using DALLETRA.Common;
using DALLETRA.TransformFramework.Features.Collections;
using DALLETRA.TypeEditor.Wpf;

namespace DALLETRA.ProjectEditor.PropertyTypeEditors {
    /// <summary>
    /// Specific editor for ItemCollection properties. 
    /// </summary>
    [Export(typeof(ITypeEditor))]
    internal sealed class ItemCollectionTypeEditor : InternalTypeEditorBase<ItemCollection> {
    }

    /// <summary>
    /// Specific editor for FilePath properties.
    /// </summary>
    [Export(typeof(ITypeEditor))]
    internal sealed class FilePathTypeEditor : InternalTypeEditorBase<FilePath> {
    }
}
