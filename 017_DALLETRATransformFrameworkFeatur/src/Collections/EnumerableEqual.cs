/*
 * Compares two sequences element by element and routes the outcome. The "Other" plug only stores a
 * sequence. Each value arriving on "In" is compared with the most recently stored one. The
 * incoming sequence is passed on through "True" or "False", and then the boolean goes out on
 * "Result". "Other" therefore has to arrive before "In" for there to be anything to compare
 * against, and the stored sequence is reused for every later "In".
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Collections
{
  [GenericParameter("T", typeof(TextResources), "GPD_EnumerableEqual_T")]
  [FeatureCategoryAttribute(typeof(TextResources), "Category_Collections")]
  [FeatureConnectorDescription("In", typeof(TextResources), "FCD_EnumerableEqual_In")]
  [FeatureConnectorDescription("Other", typeof(TextResources), "FCD_EnumerableEqual_Other")]
  [FeatureConnectorDescription("True", typeof(TextResources), "FCD_EnumerableEqual_True")]
  [FeatureConnectorDescription("False", typeof(TextResources), "FCD_EnumerableEqual_False")]
  [FeatureConnectorDescription("Result", typeof(TextResources), "FCD_EnumerableEqual_Result")]
  [FeatureAttribute(
      ResourceType = typeof(TextResources),
      UserFacing = true,
      TemplateNameKey = "Template_EnumerableEqual",
      DescriptionKey = "Description_EnumerableEqual")]
  [Serializable]
  public class EnumerableEqual<T>
    : ConnectorHost
  {
    /// <summary>
    /// Socket references are looked up by name on first use by the properties below. They are not
    /// serialized, so after deserialization they are looked up again.
    /// </summary>
    [NonSerialized]
    private ISocket m_trueSocket;

    [NonSerialized]
    private ISocket m_falseSocket;

    [NonSerialized]
    private ISocket m_resultSocket;


    /// <summary>
    /// Holds the last sequence received on "Other". It is not serialized, so it has to be plugged
    /// again after deserialization.
    /// </summary>
    [NonSerialized]
    private IEnumerable<T> m_otherList;


    public EnumerableEqual()
    { }


    public EnumerableEqual(string name)
      : base(name)
    { }


    protected override void AddDefaultPlugs()
    {
      base.AddDefaultPlugs();

      AddPlug<IEnumerable<T>>("Other", SetOther);
      AddPlug<IEnumerable<T>>("In", Set);
    }

    protected override void AddDefaultSockets()
    {
      base.AddDefaultSockets();

      AddSocket<IEnumerable<T>>("True");
      AddSocket<IEnumerable<T>>("False");
      AddSocket<Boolean>("Result");
    }


    protected ISocket TrueSocket
    {
      get
      {
        return m_trueSocket ??
               (m_trueSocket = GetSocketByName("True"));
      }
    }

    protected ISocket FalseSocket
    {
      get
      {
        return m_falseSocket ??
               (m_falseSocket = GetSocketByName("False"));
      }
    }

    protected ISocket ResultSocket
    {
      get
      {
        return m_resultSocket ??
               (m_resultSocket = GetSocketByName("Result"));
      }
    }


    /// <summary>
    /// Stores the reference without enumerating it, so a lazy sequence is enumerated only when "In"
    /// arrives, and again on each later comparison.
    /// </summary>
    protected virtual void SetOther(IEnumerable<T> list)
    {
      m_otherList = list;
    }

    protected virtual void Set(IEnumerable<T> list)
    {
      if (list == null)
      {
        Throw(TextResources.ErrMsg_NullEnumerableSequence, true);
      }

      var other = m_otherList;
      if (other == null)
      {
        Throw(TextResources.ErrMsg_NullOtherEnumerableSequence, true);
      }

      // SequenceEqual needs the same length and order, and compares items with the default
      // equality comparer for T. For example, {1,2,3} against {1,2,3} is true, while {3,2,1} or
      // {1,2} against {1,2,3} is false.
      bool result = list.SequenceEqual(other);

      var tempSocket = (result == true)
                      ? TrueSocket : FalseSocket;
      // The True or False socket is triggered before Result, so its listeners receive the sequence
      // first.
      TriggerSocket(tempSocket, list);

      TriggerSocket(ResultSocket, result);
    }
  }
}
