/*
 * Lets each distinct value through once. The first arrival of a value goes out on "Out", and every
 * later equal value goes out on "Repeated". Seen values are kept in a hash set that persists
 * between inputs until Reset clears it. Equality follows the default comparer for T.
 */
using System;
using System.Collections.Generic;

using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Conditionals
{
  [FeatureAttribute(
      ResourceType = typeof(TextResources),
      DescriptionKey = "Description_Unique",
      TemplateNameKey = "Template_Unique",
      UserFacing = true)]
  [FeatureCategoryAttribute(typeof(TextResources), "Category_Conditionals")]
  [GenericParameter("T", typeof(TextResources), "GPD_Unique_T")]
  [FeatureConnectorDescription("In", typeof(TextResources), "FCD_Unique_In")]
  [FeatureConnectorDescription("Out", typeof(TextResources), "FCD_Unique_Out")]
  [FeatureConnectorDescription("Repeated", typeof(TextResources), "FCD_Unique_Repeated")]
  [Serializable]
  public class Unique<T>
    : Transform
  {
    [NonSerialized]
    private ISocket m_outSocket;

    [NonSerialized]
    private ISocket m_repeatedSocket;

    /// <summary>
    /// Not serialized, so after deserialization this is null until GetItems recreates it on first
    /// use.
    /// </summary>
    [NonSerialized]
    private volatile HashSet<T> m_items = new HashSet<T>();

    public Unique()
    { }


    public Unique(string name)
      : base(name)
    { }


    protected override void AddDefaultPlugs()
    {
      base.AddDefaultPlugs();

      AddPlug<T>("In", In);
    }

    protected override void AddDefaultSockets()
    {
      base.AddDefaultSockets();

      AddSocket<T>("Out");
      AddSocket<T>("Repeated");
    }


    protected ISocket OutSocket
    {
      get
      {
        return m_outSocket ??
               (m_outSocket = GetSocketByName("Out"));
      }
    }

    protected ISocket RepeatedSocket
    {
      get
      {
        return m_repeatedSocket ??
               (m_repeatedSocket = GetSocketByName("Repeated"));
      }
    }


    /// <summary>
    /// Double-checked creation under SyncLock, so concurrent first calls end up sharing one set.
    /// </summary>
    private HashSet<T> GetItems()
    {
      if (m_items == null)
      {
        lock (SyncLock)
        {
          if (m_items == null)
          {
            m_items = new HashSet<T>();
          }
        }
      }
      return m_items;
    }


    #region Feature Members

    public override void Reset()
    {
      base.Reset();

      var items = GetItems();
      // The set itself serves as the lock for Add and Clear, separately from SyncLock.
      lock (items)
      {
        items.Clear();
      }
    }

    protected virtual void In(T data)
    {
      var items = GetItems();
      bool result;
      lock (items)
      {
        // HashSet.Add returns false when an equal item is already present. For the input sequence
        // 5, 7, 5, the values 5 and 7 go to Out and the second 5 goes to Repeated.
        result = items.Add(data);
      }
      // The socket is triggered after the lock is released, so downstream handlers do not run
      // while the set is locked.
      if (result)
      {
        TriggerSocket(OutSocket, data);
      }
      else
      {
        TriggerSocket(RepeatedSocket, data);
      }
    }

    #endregion
  }
}
