/*
 * Tests two stored objects for equality when the "Test" plug fires. "A" and "B" only store values,
 * and "Test" compares whatever was stored last. The outcome triggers "Equal" or "NotEqual" without
 * data, then "Result" carries the boolean. Stored values persist, so a second Test with no new
 * input repeats the previous comparison.
 */
using System;

using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.Conditionals
{
  [FeatureAttribute(
      ResourceType = typeof(TextResources),
      UserFacing = true,
      TemplateNameKey = "Template_EqualityTest",
      DescriptionKey = "Description_EqualityTest")]
  [FeatureCategoryAttribute(typeof(TextResources), "Category_Conditionals")]
  [FeatureConnectorDescription("B", typeof(TextResources), "FCD_EqualityTest_B")]
  [FeatureConnectorDescription("Equal", typeof(TextResources), "FCD_EqualityTest_Equal")]
  [FeatureConnectorDescription("NotEqual", typeof(TextResources), "FCD_EqualityTest_NotEqual")]
  [FeatureConnectorDescription("Test", typeof(TextResources), "FCD_EqualityTest_Test")]
  [FeatureConnectorDescription("A", typeof(TextResources), "FCD_EqualityTest_A")]
  [FeatureConnectorDescription("Result", typeof(TextResources), "FCD_EqualityTest_Result")]
  [Serializable]
  public class EqualityTest
    : ConnectorHost
  {
    [NonSerialized]
    private ISocket m_equalSocket;

    [NonSerialized]
    private ISocket m_notEqualSocket;

    [NonSerialized]
    private ISocket m_resultSocket;


    /// <summary>
    /// The operands are not serialized, so after deserialization both start as null and compare as
    /// equal until set.
    /// </summary>
    [NonSerialized]
    private object m_a;

    [NonSerialized]
    private object m_b;


    public EqualityTest()
    { }


    public EqualityTest(string name)
      : base(name)
    {  }


    protected override void AddDefaultPlugs()
    {
      base.AddDefaultPlugs();

      AddPlug<object>("A", SetA);
      AddPlug<object>("B", SetB);

      AddPlug("Test", Test);
    }

    protected override void AddDefaultSockets()
    {
      base.AddDefaultSockets();

      AddSocket("Equal");
      AddSocket("NotEqual");
      AddSocket<bool>("Result");
    }


    protected ISocket EqualSocket
    {
      get
      {
        if (m_equalSocket == null)
        {
          m_equalSocket = GetSocketByName("Equal");
        }
        return m_equalSocket;
      }
    }

    protected ISocket NotEqualSocket
    {
      get
      {
        if (m_notEqualSocket == null)
        {
          m_notEqualSocket = GetSocketByName("NotEqual");
        }
        return m_notEqualSocket;
      }
    }

    protected ISocket ResultSocket
    {
      get
      {
        if (m_resultSocket == null)
        {
          m_resultSocket = GetSocketByName("Result");
        }
        return m_resultSocket;
      }
    }


    protected virtual void SetA(object value)
    {
      m_a = value;
    }

    protected virtual void SetB(object value)
    {
      m_b = value;
    }

    protected virtual void Test()
    {
      bool result;
      // Copying the fields to locals first means the null checks and Equals all see the same pair,
      // even if SetA or SetB runs in between.
      object a = m_a;
      object b = m_b;
      // Two nulls count as equal and a single null as unequal, so Equals is only ever called on a
      // non-null a.
      if (a == null)
      {
        if (b == null)
        {
          result = true;
        }
        else
        {
          result = false;
        }
      }
      else if (b == null)
      {
        result = false;
      }
      else
      {
        // The comparison uses a's own Equals override. A boxed int 1 and a boxed long 1L are not
        // equal, while two separate strings with the same characters are.
        result = a.Equals(b);
      }

      // The Equal or NotEqual socket is triggered before Result.
      ISocket socket = result ? EqualSocket : NotEqualSocket;
      TriggerSocket(socket);
      TriggerSocket(ResultSocket, result);
    }
  }
}
