using System;
using System.ComponentModel;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Filters;
using DALLETRA.Common.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Conditionals
{
  /// <summary>
  /// Tests a data item and outputs true/false.
  /// </summary>
  [FeatureCategory(typeof(TextResources), "Category_Conditionals"),
    FeatureConnectorDescription("SetFilter", typeof(TextResources), "FCD_TestBase_SetFilter"),
    FeatureConnectorDescription("In", typeof(TextResources), "FCD_TestBase_In"),
    FeatureConnectorDescription("Result", typeof(TextResources), "FCD_TestBase_Result"),
    GenericParameter("T", typeof(TextResources), "GPD_TestBase_T"),
    GenericParameter("U", typeof(TextResources), "GPD_TestBase_U"), Serializable]
  public abstract class TestBase<T, U> : ConnectorHost, ILimitable<U>
  {
    /// <summary>
    /// T is the type arriving at the In plug and U is the type the filter tests. Subclasses convert
    /// between them.
    /// </summary>
    protected abstract void In(T data);

    #region Fields

    /// <summary>
    /// The filter is serialized with the test, so any filter assigned must itself be serializable.
    /// </summary>
    private IFilter<U> m_filter;

    [NonSerialized]
    private ISocket m_resultSocket;

    #endregion

    #region Constructors

    /// <summary>
    /// Instantiates a test.
    /// </summary>

    protected TestBase()
      : base()
    { }

    /// <summary>
    /// Instantiates a named test.
    /// </summary>
    /// <param name="name">
    /// The unique name to assign to this test within its parent context.
    /// </param>

    protected TestBase(string name)
      : this(name, null)
    { }

    /// <summary>
    /// Instantiates a named test with the specified filter to apply to the input.
    /// </summary>
    /// <param name="name">
    /// The unique name to assign to this test instance within its parent context.
    /// </param>
    /// <param name="filter">
    /// The filter to apply to data received at the input.
    /// </param> 

    protected TestBase(string name, IFilter<U> filter)
      : base(name)
    {
      Filter = filter;
    }

    #endregion

    #region Properties

    /// <summary>
    /// The filter to apply to data received at the input.
    /// </summary>

    [Browsable(false)]
    
    public IFilter<U> Filter
    {
      get { return m_filter; }
      set { m_filter = value; }
    }
    
    /// <summary>
    /// The current filter and the type for which it is valid as an <see cref="IFilter{T}"/>.
    /// </summary>
    [LocalizedDescription(typeof(TextResources), "LD_TestBase_FilterAndType"), DisplayName("Filter")]
    public FilterAndType FilterAndType
    {
      // With no filter, the empty FilterAndType still carries typeof(U), so the editor knows which
      // filter type to offer.
      get
      {
        IFilter<U> filter = Filter;
        if (filter == null)
        {
          return new FilterAndType(typeof(U));
        }

        return new FilterAndType(filter);
      }
      // A filter that is not an IFilter<U> becomes null through the cast, clearing the filter
      // rather than failing.
      set { Filter = value.Filter as IFilter<U>; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// With no filter set, every value fails.
    /// </summary>
    public bool PassesFilter(U value)
    {
      IFilter<U> filter = Filter;
      return filter != null ? filter.Passed(value) : false;
    }

    protected override void AddDefaultSockets()
    {
      base.AddDefaultSockets();
      AddSocket<bool>("Result");
    }

    protected override void AddDefaultPlugs()
    {
      base.AddDefaultPlugs();
      AddPlug<IFilter<U>>("SetFilter", SetFilter);
      AddPlug<T>("In", In);
    }

    protected ISocket ResultSocket
    {
      get { return m_resultSocket ?? (m_resultSocket = GetSocketByName("Result")); }
    }

    protected virtual void SetFilter(IFilter<U> filter)
    {
      Filter = filter;
    }

    #endregion
  }
}
