/*
 * Dialog view model that edits a TypeCollection as a list of TypeViewModel rows. SetCollection
 * loads one row per type, or a single row of the collection's DefaultType when it has none.
 * GetCollection writes the rows' types back into that same collection object. The internal members
 * add a row after a given one, remove a row and ask the ITypeSelector for a type. CanAddType
 * allows adding while below the collection's Max, and CanRemoveType allows removing while more
 * than one row remains. Rows are renumbered from 1 after every change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;

using Cinch;

using MEFedMVVM.ViewModelLocator;

using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Features.DataManipulation;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
  [PartCreationPolicy(CreationPolicy.NonShared)]
  [ExportViewModel("DALLETRA.ViewModel.TypeCollectionEditorViewModel")]
  public sealed class TypeCollectionEditorViewModel : DialogViewModelBase
  {
    #region Fields
    private ObservableCollection<TypeViewModel> m_types = new ObservableCollection<TypeViewModel>();

    private ITypeSelector m_typeSelector;

    private TypeCollection m_collection;
    #endregion

    #region MEF constructor
    [ImportingConstructor]
    public TypeCollectionEditorViewModel(ITypeSelector typeSelector, IViewAwareStatus status, IMediator mediator)
      : base(status, mediator)
    {
      ArgumentValidator.CheckForNullReference(typeSelector, "typeSelector");
      this.m_typeSelector = typeSelector;
    }
    #endregion

    #region Public kit
    public void SetCollection(TypeCollection collection)
    {
      ArgumentValidator.CheckForNullReference(collection, "collection");
      this.m_collection = collection;
      this.m_types.Clear();
      var types = collection.Types;
      if (types == null || !types.Any())
      {
        var viewModel = this.CreateType();
        this.m_types.Add(viewModel);
      }
      else
      {
        foreach (var t in types)
        {
          var viewModel = new TypeViewModel(this, t) ;
          this.m_types.Add(viewModel);
        }
      }
      this.AssignRowNumbers();
    }

    public TypeCollection GetCollection()
    {
      var value = this.m_collection;
      // Before SetCollection this returns null. Afterwards it returns the same object, with Types
      // replaced by the current rows in order.
      if (value != null)
      {
        value.Types = this.m_types.Select(vm => vm.Type).ToArray();
      }
      return value;
    }

    public ObservableCollection<TypeViewModel> Types
    {
      get
      {
        return this.m_types;
      }
    }
    #endregion

    #region Internal kit
    internal Type SelectParameterType()
    {
      // The selector is given an empty array of types.
      return this.m_typeSelector.SelectType(new Type[0]);
    }

    internal bool CanAddType
    {
      get
      {
        return this.m_collection != null && this.m_types.Count < this.m_collection.Max;
      }
    }

    internal void AddType(TypeViewModel sibling)
    {
      var viewModel = this.CreateType();
      var siblingIndex = this.m_types.IndexOf(sibling);
      // A sibling not in the list gives IndexOf -1, so the new row goes to the top.
      var viewModelIndex = siblingIndex + 1;
      this.m_types.Insert(viewModelIndex, viewModel);
      this.AssignRowNumbers();
    }

    private TypeViewModel CreateType()
    {
      // Needs m_collection, so rows can be created only after SetCollection.
      return new TypeViewModel(this, this.m_collection.DefaultType);
    }

    internal bool CanRemoveType
    {
      get
      {
        return this.m_types.Count > 1;
      }
    }

    internal void RemoveType(TypeViewModel viewModel)
    {
      this.m_types.Remove(viewModel);
      this.AssignRowNumbers();
    }

    private void AssignRowNumbers()
    {
      int count = 0;
      foreach (var vm in this.m_types)
      {
        // Pre-increment makes numbering start at 1, so three rows read 1, 2 and 3.
        vm.RowNumber = ++count;
      }
    }
    #endregion
  }
}
