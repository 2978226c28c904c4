/*
 * Hands out cubic spline interpolaters as a resource provider. Each GetResource call wraps a new
 * CubicSplineInterpolater, so no two results share an instance. Name and Description come from
 * localized text and are hidden from property browsing. The class holds no fields, so Clone just
 * returns a new provider.
 */
using System;
using System.ComponentModel;

using DALLETRA.Resources;
using DALLETRA.ResourceProvision;

namespace DALLETRA.TransformFramework.Features.Transforms
{
  [Serializable]
  public class CubicSplineInterpolaterProvider
    : IResourceProvider<IInterpolater>, IResourceProviderDescriptor, ICloneable
  {
    public CubicSplineInterpolaterProvider()
    { }

    public ResourceProviderResult<IInterpolater> GetResource()
    {
      return new ResourceProviderResult<IInterpolater>(
        new CubicSplineInterpolater()
      );
    }

    [Browsable(false)]
    public string Name
    {
      get
      {
        return TextResources.RPName_CubicSplineInterpolaterProvider;
      }
    }

    [Browsable(false)]
    public string Description
    {
      get
      {
        return TextResources.RPDescription_CubicSplineInterpolaterProvider;
      }
    }

    #region ICloneable Members

    public object Clone()
    {
      return new CubicSplineInterpolaterProvider();
    }

    #endregion
  }
}
