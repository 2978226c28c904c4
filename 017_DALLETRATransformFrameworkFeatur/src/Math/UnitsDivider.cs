/*
 * Divides one unit-carrying quantity by another as the operation of the units product base class,
 * using the / operator defined for UnitBase.
 */
using System;

using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Units;

namespace DALLETRA.TransformFramework.Features.Math
{
  [FeatureAttribute(
      ResourceType = typeof(TextResources),
      UserFacing = true,
      TemplateNameKey = "Template_UnitsDivider",
      DescriptionKey = "Description_UnitsDivider")]
  [Serializable]
  public class UnitsDivider
    : UnitsProductBase
  {
    public UnitsDivider()
    { }


    public UnitsDivider(string name)
      : base(name)
    { }


    #region Methods

    override protected UnitBase PerformOperation(UnitBase a, UnitBase b)
    {
      // Operand order matters here: a is the dividend and b the divisor.
      return (a / b);
    }

    #endregion
  }
}
