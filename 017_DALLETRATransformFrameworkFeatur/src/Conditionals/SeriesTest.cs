/*
 * Combines the filter outcome of every item received on In since the last reset into one pending
 * boolean, and reports it when Trigger is called. The boolean is ANDed across items when MatchAll
 * is set and ORed otherwise. Trigger sends the combined value both on the True or False socket,
 * with no value, and on the inherited Result socket, as a bool. It then resets the state so the
 * next series starts fresh. Clear discards a partial series. Calling Trigger before any item has
 * arrived reports an error instead.
 */
using System;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Filters;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Common;
using DALLETRA.Resources;
using DALLETRA.Common.Attributes;
using System.ComponentModel;

namespace DALLETRA.TransformFramework.Features.Conditionals
{
  /// <summary>
  /// Applies a filter to a series of data objects, and outputs true/false depending on whether all or any of the
  /// objects passed.
  /// </summary>
  [Feature(ResourceType = typeof(TextResources), DescriptionKey = "Description_SeriesTest",
    TemplateNameKey = "Template_SeriesTest", UserFacing = true), FeatureConnectorDescription("Trigger",
    typeof(TextResources), "FCD_SeriesTest_Trigger"), FeatureConnectorDescription("Clear", typeof(TextResources),
    "FCD_SeriesTest_Clear"), FeatureConnectorDescription("False", typeof(TextResources), "FCD_SeriesTest_False"),
    FeatureConnectorDescription("True", typeof(TextResources), "FCD_SeriesTest_True")]
  [System.Serializable]
  public class SeriesTest<T> : TestBase<T, T>
  {
    /// <summary>
    /// Chooses how items combine: true needs every item to pass, false needs at least one. The
    /// backing field is serialized, unlike the pending result.
    /// </summary>
    [LocalizedCategory(typeof(TextResources), "Category_Behaviour"), LocalizedDescription(typeof(TextResources),
      "LD_SeriesTest_MatchAll"), DefaultValue(false)]
    public bool MatchAll
    {
      get { return m_matchAll; }
      set { m_matchAll = value; }
    }

    #region Fields

    [NonSerialized]
    private ISocket m_trueSocket;

    [NonSerialized]
    private ISocket m_falseSocket;

    private bool m_matchAll;

    /// <summary>
    /// Null means no item has arrived since construction, deserialization or the last Clear. This
    /// is how Trigger tells "no tests" apart from a false outcome.
    /// </summary>
    [NonSerialized]
    private bool? m_result;

    #endregion

    #region Constructors

    public SeriesTest()
      : base()
    {
    }

    public SeriesTest(string name)
      : base(name)
    {
    }

    public SeriesTest(string name, IFilter<T> filter)
      : base(name, filter)
    {
    } 

    #endregion

    protected override void AddDefaultPlugs()
    {
      base.AddDefaultPlugs();
      AddPlug("Trigger", Trigger);
      AddPlug("Clear", Clear);
    }

    protected override void AddDefaultSockets()
    {
      AddSocket("True");
      AddSocket("False");
      base.AddDefaultSockets();
    }

    protected ISocket TrueSocket
    {
      // The socket is looked up once and cached. The field is non-serialized, so after
      // deserialization it is resolved again on first use.
      get { return m_trueSocket ?? (m_trueSocket = GetSocketByName("True")); }
    }

    protected ISocket FalseSocket
    {
      get { return m_falseSocket ?? (m_falseSocket = GetSocketByName("False")); }
    }

    protected override void In(T data)
    {
      bool passed = PassesFilter(data);

      // Example with MatchAll off and items that fail, pass, fail: the result goes false, true,
      // true, so True fires. With MatchAll on it goes false, false, false.
      if (m_result != null)
      {
        if (MatchAll)
        {
          m_result = m_result.Value && passed;
        }
        else
        {
          m_result = m_result.Value || passed;
        }
      }
      else
      {
        // The first item seeds the result directly, so an empty series never defaults to true or
        // false.
        m_result = passed;
      }
    }

    protected virtual void Trigger()
    {
      if (m_result != null)
      {
        // The value is read before Clear nulls it, so the outcome survives the reset.
        bool passed = m_result.Value;

        Clear();

        ISocket socket = passed ? TrueSocket : FalseSocket;
        TriggerSocket(socket);
        TriggerSocket(ResultSocket, passed);
        return;
      }

      // No items arrived since the last reset, so nothing is emitted.
      Throw(TextResources.ErrMsg_NoTestsPerformed, true);
    }

    protected virtual void Clear()
    {
      m_result = null;
    }
  }
}
