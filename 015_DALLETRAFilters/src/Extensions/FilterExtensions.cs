using System;
using System.Collections.Generic;
using DALLETRA.Extensions;

namespace DALLETRA.Filters.Extensions
{
  /// <summary>
  /// Recognises filter types and reorders the members of filter groups.
  /// </summary>
  public static class FilterExtensions
  {
    #region Methods

    public static bool IsFilter(this Type type)
    {
      return type.IsFilter(out _);
    }

    /// <summary>
    /// The data type is the argument of IFilter&lt;T&gt;; for an open generic filter it is the
    /// generic parameter.
    /// </summary>
    public static bool IsFilter(this Type type, out Type dataType)
    {
      return type.ImplementsSingleGenArgInterface(typeof(IFilter<>), out dataType);
    }

    public static bool IsLimitable(this Type type)
    {
      return type.IsLimitable(out _);
    }

    public static bool IsLimitable(this Type type, out Type dataType)
    {
      return type.ImplementsSingleGenArgInterface(typeof(ILimitable<>), out dataType);
    }

    /// <summary>
    /// -1 when the group does not hold the filter.
    /// </summary>
    public static int IndexOf<T>(this IFilterGroup<T> group, IFilter<T> filter)
    {
      return Array.IndexOf(group.Filters, filter);
    }

    /// <summary>
    /// Moves a held filter to another position in the same group.
    /// </summary>
    public static void Move<T>(this IFilterGroup<T> group, IFilter<T> filter, int newIndex)
    {
      group.Move(filter, group, newIndex);
    }

    /// <summary>
    /// Takes the filter out of this group and inserts it into the target group at the index.
    /// </summary>
    public static void Move<T>(this IFilterGroup<T> group, IFilter<T> filter, IFilterGroup<T> target, int index)
    {
      if (!group.Remove(filter))
        throw new ArgumentException("The filter is not held by the group.", "filter");

      List<IFilter<T>> filters = new List<IFilter<T>>(target.Filters);
      filters.Insert(index, filter);
      target.Clear();
      foreach (IFilter<T> f in filters)
        target.Add(f);
    }

    #endregion
  }
}
