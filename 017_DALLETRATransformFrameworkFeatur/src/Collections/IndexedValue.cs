/*
 * Pairs a value of type T with an integer index in a mutable struct, so copies are independent and
 * a default instance holds index 0 and default(T).
 */
using System;

using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Collections
{
  [GenericParameter("T", typeof(TextResources), "GPD_IndexedValue_T")]
  public struct IndexedValue<T>
  {
    #region Properties

    public int Index
    {
      get;
      set;
    }

    public T Value
    {
      get;
      set;
    }

    #endregion
  }
}
