/*
 * Keeps the leading elements of a sequence for as long as a per-element boolean function returns
 * true, and sends them on "Out". The base class, parameterised with Boolean as the function
 * result, supplies that function through InvokeFunction and calls the operation override below.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.Collections
{
  [FeatureAttribute(
      ResourceType = typeof(TextResources),
      UserFacing = true,
      TemplateNameKey = "Template_EnumerableTakeWhile",
      DescriptionKey = "Description_EnumerableTakeWhile")]
  [FeatureConnectorDescription("Out", typeof(TextResources), "FCD_EnumerableTakeWhile_Out")]
  [Serializable]
  public class EnumerableTakeWhile<TIn>
    : EnumerableFunctionFeatureGroupBase<TIn, Boolean>
  {
    [NonSerialized]
    private ISocket m_outSocket;

    public EnumerableTakeWhile()
    { }


    public EnumerableTakeWhile(string name)
      : base(name)
    { }


    protected override void AddDefaultSockets()
    {
      base.AddDefaultSockets();

      AddSocket<IEnumerable<TIn>>("Out");
    }


    protected ISocket OutSocket
    {
      get
      {
        return m_outSocket ??
               (m_outSocket = GetSocketByName("Out"));
      }
    }


    protected override void PerformEnumerableOperation(IEnumerable<TIn> list)
    {
      // TakeWhile stops at the first element for which the function returns false. For 1, 2, 5, 1
      // with a "less than 3" test, Out gets 1, 2. ToArray runs the function now, not later when a
      // listener enumerates the result.
      var taken = list.TakeWhile(i =>
      {
        return InvokeFunction(i);
      }).ToArray().AsEnumerable();

      TriggerSocket(OutSocket, taken);
    }
  }
}
