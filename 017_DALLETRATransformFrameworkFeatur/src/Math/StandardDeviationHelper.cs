/*
 * Decides whether a standard deviation can be computed from a sequence. It counts elements only as
 * far as needed to tell none, one, or at least two. A sample needs at least two values and a
 * population needs at least one.
 */
using System;
using System.Collections.Generic;

namespace DALLETRA.TransformFramework.Features.Math
{
  internal static class StandardDeviationHelper
  {
    /// <summary>
    /// The member order matters, because CanCalculate compares the underlying values 0, 1 and 2.
    /// </summary>
    enum PopulationCount
    {
      None = 0,
      One,
      AtLeastTwo,
    }
    public static bool CanCalculate<T>(IEnumerable<T> values, bool sample)
    {
      return CanCalculate(GetPopulationCount(values), sample);
    }
    /// <summary>
    /// Makes at most two MoveNext calls, so a long or endless sequence is not walked in full.
    /// </summary>
    private static PopulationCount GetPopulationCount(System.Collections.IEnumerable e)
    {
      PopulationCount count;
      var iterator = e.GetEnumerator();
      if (iterator.MoveNext())
      {
        if (iterator.MoveNext())
        {
          count = PopulationCount.AtLeastTwo;
        }
        else
        {
          count = PopulationCount.One;
        }
      }
      else
      {
        count = PopulationCount.None;
      }
      return count;
    }

    private static bool CanCalculate(PopulationCount count, bool sample)
    {
      bool result;
      // A single value with sample=true gives One, which is less than AtLeastTwo, so false. With
      // sample=false, One is at least One, so true.
      PopulationCount minimal = sample ? PopulationCount.AtLeastTwo : PopulationCount.One;
      result = count >= minimal;
      return result;
    }
  }
}
