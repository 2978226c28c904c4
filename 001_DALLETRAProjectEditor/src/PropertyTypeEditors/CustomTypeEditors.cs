using System.ComponentModel.Composition;
using System.Text.RegularExpressions;
using DALLETRA.Common;
using DALLETRA.MathExpressions;
using DALLETRA.TransformFramework.Features.Collections;
using DALLETRA.TypeEditor.Wpf;
using DALLETRA.Units;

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

    /// <summary>
    /// Specific editor for calculation (Operand) properties.
    /// </summary>
    [Export(typeof(ITypeEditor))]
    internal sealed class OperandTypeEditor : InternalTypeEditorBase<Operand> {
    }

    /// <summary>
    /// Specific editor for Regex properties.
    /// </summary>
    [Export(typeof(ITypeEditor))]
    internal sealed class RegexTypeEditor : InternalTypeEditorBase<Regex> {
    }

    /// <summary>
    /// Specific editor for unit properties.
    /// </summary>
    [Export(typeof(ITypeEditor))]
    internal sealed class UnitTypeEditor : InternalTypeEditorBase<UnitBase> {
    }
}
