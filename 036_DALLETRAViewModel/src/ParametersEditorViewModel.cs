/*
 * Dialog view model for editing a project's parameters. SetCollection wraps each parameter proxy
 * from a ProjectParameterCollection in an Item and updates HasItems. The view binds to the items,
 * which read and write straight through to their proxies, so edits land in the proxies the
 * collection handed out. This class has no separate apply step. TypeEditorSource is exposed for
 * the view's value editors.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;

using Cinch;

using MEFedMVVM.ViewModelLocator;

using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Features.DataManipulation;
using DALLETRA.TypeConversion;
using DALLETRA.TypeEditor.Wpf;

namespace DALLETRA.ViewModel
{
  [ExportViewModel("DALLETRA.ViewModel.ParametersEditorViewModel")]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  public sealed class ParametersEditorViewModel : DialogViewModelBase
  {
    #region Fields
    private ITypeEditorSource m_typeEditorSource;
    private bool m_hasItems;
    private Item[] m_parameters;
    #endregion
    #region MEF constructor
    [ImportingConstructor]
    public ParametersEditorViewModel(ITypeEditorSource typeEditorSource, IViewAwareStatus status, IMediator mediator)
      : base(status, mediator)
    {
      ArgumentValidator.CheckForNullReference(typeEditorSource, "typeEditorSource");
      this.TypeEditorSource = typeEditorSource;
    }
    #endregion

    #region Public properties
    public ITypeEditorSource TypeEditorSource
    {
      get
      {
        return this.m_typeEditorSource;
      }
      private set
      {
        this.m_typeEditorSource = value;
      }
    }
    #endregion

    #region Public kit
    public void SetCollection(ProjectParameterCollection collection)
    {
      // Each call replaces the whole array with items rebuilt from the collection. Editing state
      // therefore lives only in the proxies, not in the items.
      this.Parameters = collection.Parameters.Select(p => new Item(p)).ToArray();
      this.UpdateHasItems();
    }

    private void UpdateHasItems()
    {
      // False for both a null array and an empty one.
      this.HasItems = (m_parameters != null) && m_parameters.Any();
    }

    public bool HasItems
    {
      get
      {
        return this.m_hasItems;
      }
      private set
      {
        this.SetProperty(ref this.m_hasItems, value, () => HasItems);
      }
    }

    public Item[] Parameters
    {
      get
      {
        return this.m_parameters;
      }
      private set
      {
        this.SetProperty(ref this.m_parameters, value, () => Parameters);
      }
    }
    #endregion

    #region public nested class
    /// <summary>
    /// One row per parameter. Name, description and type are read-only views of the proxy; only the
    /// value and the default flag can be written.
    /// </summary>
    public sealed class Item : DALLETRA.MvvmCore.ViewModelBase
    {
      /// <summary>
      /// All item state is read from and written to this proxy, and the item holds no copy of it.
      /// </summary>
      private ProjectParameterCollection.ParameterProxy m_proxy;

      /// <summary>
      /// Internal, so items are only created here from a collection's proxies.
      /// </summary>
      internal Item(ProjectParameterCollection.ParameterProxy proxy)
      {
        this.m_proxy = proxy;
      }

      public string ParameterName
      {
        get
        {
          return this.m_proxy.ParameterName;
        }
      }

      public string ParameterDescription
      {
        get
        {
          return this.m_proxy.ParameterDescription;
        }
      }

      public Type ParameterType
      {
        get
        {
          return this.m_proxy.ParameterType;
        }
      }

      public object ParameterValue
      {
        get
        {
          return this.m_proxy.ParameterValue;
        }
        set
        {
          // Typed text is converted to the parameter's type, as the other editors convert it;
          // text that does not convert leaves the proxy as it was. Both values are raised after
          // the write, so the view re-reads them through the proxy, which turns UseDefaultValue
          // off when it stores a value.
          bool failed;
          var converted = ConverterFactory.Convert(value, this.ParameterType, out failed);
          if (!failed)
          {
            this.m_proxy.ParameterValue = converted;
          }
          this.OnPropertyChanged(() => ParameterValue);
          this.OnPropertyChanged(() => UseDefaultValue);
        }
      }

      public bool UseDefaultValue
      {
        get
        {
          return this.m_proxy.UseDefaultValue;
        }
        set
        {
          // ParameterValue is raised as well, so the view re-reads the value the proxy reports
          // after the switch.
          this.m_proxy.UseDefaultValue = value;
          this.OnPropertyChanged(() => UseDefaultValue);
          this.OnPropertyChanged(() => ParameterValue);
        }
      }
    }
    #endregion
  }
}
