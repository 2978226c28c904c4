/*
 * Feature that joins two input sequences. The binary base supplies both inputs, and InvokeBinary
 * returns the elements of the first followed by those of the second.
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
  [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_EnumerableConcat", DescriptionKey = "Description_EnumerableConcat")]
  [FeatureCategory(typeof(TextResources), "Category_Collections")]
  public class EnumerableConcat<T> : BinaryEnumerableBase<T>
  {
    public EnumerableConcat()
    { }

    public EnumerableConcat(string name)
      : base(name)
    { }

    protected override T[] InvokeBinary(IEnumerable<T> first, IEnumerable<T> second)
    {
      // ToArray copies the lazy Concat into a new array straight away; duplicates and order are
      // kept, e.g. [1,2] and [2,3] give [1,2,2,3].
      return first.Concat(second).ToArray();
    }
  }
}
