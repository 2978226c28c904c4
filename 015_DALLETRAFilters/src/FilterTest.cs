using System;
using System.ComponentModel;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Filters
{
  /// <summary>
  /// Base of the filters that test each value against one stored operand.
  /// </summary>
  [Serializable]
  public abstract class FilterTest<TData, TOperand> : IFilterTest<TData, TOperand>, INotifyPropertyChanged
  {
    #region Fields

    private TOperand m_testOperand;

    /// <summary>
    /// The event field is not serialized, so handlers are not carried along with the filter. After
    /// deserialization the event is null until something subscribes again.
    /// </summary>
    [field: NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;

    #endregion
    #region Constructors and Finalizer

    protected FilterTest() { }
    protected FilterTest(TOperand testOperand)
    {
      m_testOperand = testOperand;
    }

    #endregion
    #region Properties

    /// <summary>
    /// The key names a TextResources entry and is looked up by string, so renaming that entry
    /// breaks the description.
    /// </summary>
    [LocalizedDescription(typeof(TextResources), "LD_FilterTest_Name")]
    public abstract string Name { get; }

    [LocalizedDescription(typeof(TextResources), "LD_FilterTest_TestOperand")]
    public TOperand TestOperand
    {
      get { return m_testOperand; }
      set
      {
        // The change is raised even when the value is unchanged.
        m_testOperand = value;
        OnPropertyChanged("TestOperand");
      }
    }

    #endregion
    #region Methods

    /// <summary>
    /// Callers go through this method. Subclasses supply the test itself in PassedInternal.
    /// </summary>
    public bool Passed(TData data)
    {
      return PassedInternal(data);
    }

    protected abstract bool PassedInternal(TData data);

    protected void OnPropertyChanged(string propertyName)
    {
      // Copied to a local so a handler removed between the null check and the call cannot cause a
      // null invocation.
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
        handler(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// The filter tree shows each test as its name followed by its operand.
    /// </summary>
    public override string ToString()
    {
      // For a test named "Equals" with operand 5 this gives "Equals 5". A null operand formats as
      // empty, giving "Equals ".
      return string.Format("{0} {1}", Name, TestOperand);
    }

    #endregion
  }
}
