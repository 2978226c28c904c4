/*
 * Exports four ITypeEditor implementations through MEF, each a thin subclass of
 * InternalTypeEditorBase. Three use the generic base for Type, TypeCollection and FilterAndType,
 * and one uses the non-generic base for IConfigurationProvider.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Markup;

using PropertyTools.Wpf;


using DALLETRA.TransformFramework.Features.DataManipulation;
using DALLETRA.Filters;
using DALLETRA.Extensions;
using DALLETRA.TypeEditor.Wpf;
using DALLETRA.DataAccess;

namespace DALLETRA.ProjectEditor.PropertyTypeEditors
{
  [Export(typeof(ITypeEditor))]
  sealed class TypeTypeEditor : InternalTypeEditorBase<Type> { }

  [Export(typeof(ITypeEditor))]
  sealed class TypeCollectionTypeEditor : InternalTypeEditorBase<TypeCollection> { }

  [Export(typeof(ITypeEditor))]
  sealed class FilterAndTypeEditor : InternalTypeEditorBase<FilterAndType> { }

  [Export(typeof(ITypeEditor))]
  sealed class DataAccessConfigurationProviderSelector : InternalTypeEditorBase
  {
    /// <summary>
    /// Hands the edited interface type and a name string to the base constructor, because the
    /// non-generic base takes them as arguments.
    /// </summary>
    public DataAccessConfigurationProviderSelector()
      : base(typeof(IConfigurationProvider), "DataAccessConfigurationProviderSelector") { }
  }
}
