/*
 * Feature that drops repeated elements from one input sequence. The unary base supplies the
 * sequence, and InvokeUnary returns the distinct values as a new array.
 */
using System;
using System.Collections.Generic;

using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Resources;
using System.Linq;

namespace DALLETRA.TransformFramework.Features.Collections
{
  [Serializable]
  [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_EnumerableUnique", DescriptionKey = "Description_EnumerableUnique")]
  [FeatureCategory(typeof(TextResources), "Category_Collections")]
  public class EnumerableUnique<T> : UnaryEnumerableBase<T>
  {
    public EnumerableUnique()
    { }

    public EnumerableUnique(string name)
      : base(name)
    { }

    protected override T[] InvokeUnary(IEnumerable<T> list)
    {
      // Distinct compares with the default equality comparer for T, so [3,1,3,2,1] yields 3, 1 and
      // 2 once each; ToArray copies the result straight away.
      return list.Distinct().ToArray();
    }
  }
}
