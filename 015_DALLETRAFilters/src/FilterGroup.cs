using System;
using System.Collections.Generic;
using System.ComponentModel;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Filters
{
  /// <summary>
  /// Base of the filters that combine the results of the member filters they hold.
  /// </summary>
  [Serializable]
  public abstract class FilterGroup<T> : IFilterGroup<T>
  {
    #region Fields

    private readonly List<IFilter<T>> m_filters = new List<IFilter<T>>();

    #endregion
    #region Properties

    [LocalizedDescription(typeof(TextResources), "LD_FilterGroup_Name")]
    public abstract string Name { get; }

    /// <summary>
    /// The members are edited in the filter tree, not in the property grid.
    /// </summary>
    [Browsable(false)]
    public IFilter<T>[] Filters
    {
      get { return m_filters.ToArray(); }
    }

    #endregion
    #region Methods

    public void Add(IFilter<T> filter)
    {
      m_filters.Add(filter);
    }

    public bool Remove(IFilter<T> filter)
    {
      return m_filters.Remove(filter);
    }

    public void Clear()
    {
      m_filters.Clear();
    }

    public bool Passed(T data)
    {
      return PassedInternal(m_filters.FindAll(f => f.Passed(data)).Count, m_filters.Count);
    }

    /// <summary>
    /// Combines how many of the members passed the value with how many members there are.
    /// </summary>
    protected abstract bool PassedInternal(int passedCount, int count);

    /// <summary>
    /// The filter tree shows a group by its name.
    /// </summary>
    public override string ToString()
    {
      return Name;
    }

    #endregion
  }
}
