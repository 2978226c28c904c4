/*
 * Produces the set union of two sequences as the InvokeBinary override of the binary-sequence base
 * class, which supplies both inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;

namespace DALLETRA.TransformFramework.Features.Collections
{
  [FeatureCategoryAttribute(typeof(TextResources), "Category_Collections")]
  [FeatureAttribute(
      ResourceType = typeof(TextResources),
      UserFacing = true,
      TemplateNameKey = "Template_EnumerableUnion",
      DescriptionKey = "Description_EnumerableUnion")]
  [Serializable]
  public class EnumerableUnion<T>
    : BinaryEnumerableBase<T>
  {
    public EnumerableUnion()
    { }


    public EnumerableUnion(string name)
      : base(name)
    { }


    protected override T[] InvokeBinary(IEnumerable<T> first, 
      IEnumerable<T> second)
    {
      // Union keeps first-seen order and drops duplicates from both inputs using the default
      // comparer. For example, {1,2,2} with {2,3} gives {1,2,3}.
      return first.Union(second).ToArray();
    }
  }
}
