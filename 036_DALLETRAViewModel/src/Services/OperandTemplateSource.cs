/*
 * Builds operand template view models from the types handed to AddItems by the base TypeSource.
 * Each eligible type takes its display name from its OperandAttribute, and its group name and sort
 * order from the first expression base type it is assignable to.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.Extensions;
using MathExpressions = DALLETRA.MathExpressions;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel.Services
{
  [PartCreationPolicy(CreationPolicy.Shared)]
  [ExportService(ServiceType.Both, typeof(ITypeSource<OperandTemplateViewModel>))]
  internal sealed class OperandTemplateSource : TypeSource<OperandTemplateViewModel>
  {
    private IImageSourceProvider m_provider;
    private static readonly Type s_operandType = typeof(MathExpressions.Operand);

    [ImportingConstructor]
    public OperandTemplateSource(ViewModel.Contracts.IAssemblySource assemblySource, IImageSourceProvider provider)
      : base(assemblySource)
    {
      m_provider = provider;
    }

    protected override void AddItems(Type type)
    {
      // A type is kept only if it is assignable to Operand, is public and top-level (Type.IsPublic
      // is false for nested types), and is not abstract. It must also declare OperandAttribute
      // itself, because inherited attributes are not searched.
      if (IsOperandType(type) && type.IsPublic && type.IsAbstract == false)
      {
        MathExpressions.OperandAttribute oa = type.GetCustomAttributes<MathExpressions.OperandAttribute>(false).FirstOrDefault();
        
        if (oa != null)
        {
          var tgname = GetTemplateGroupName(type);
          var ot = new OperandTemplateViewModel(m_provider) { Type = type, DisplayName = oa.DisplayName, 
            TemplateGroupName = tgname.Item1, TemplateGroupSortOrder = tgname.Item2};
          this.Add(ot);
        }
      }
    }

    private static bool IsOperandType(Type type)
    {
      bool b = s_operandType.IsAssignableFrom(type);
      return b;
    }

    /// <summary>
    /// The first matching check wins, so a type assignable to several bases is grouped by the
    /// earliest. The sort orders are: unary 3, binary 4, other operators 5, constants 2, parameters
    /// 1, anything else 0. Example: a type assignable only to Constant gets the constants name and
    /// sort order 2.
    /// </summary>
    private static Tuple<string /* template group name */, int /* sort order of group */> GetTemplateGroupName(Type operandType)
    {
      Tuple<string, int> name;

      if (typeof(MathExpressions.UnaryOperator).IsAssignableFrom(operandType))
      {
        name = new Tuple<string, int>(TextResources.OperandTemplateSource_UnaryOperatorsName, 3);
      }
      else if (typeof(MathExpressions.BinaryOperator).IsAssignableFrom(operandType))
      {
        name = new Tuple<string, int>(TextResources.OperandTemplateSource_BinaryOperatorsName, 4);
      }
      else if (typeof(MathExpressions.Operator).IsAssignableFrom(operandType))
      {
        name = new Tuple<string, int>(TextResources.OperandTemplateSource_OperatorsName, 5);
      }
      else if (typeof(MathExpressions.Constant).IsAssignableFrom(operandType))
      {
        name = new Tuple<string, int>(TextResources.OperandTemplateSource_ConstantsName, 2);
      }
      else if (typeof(MathExpressions.Parameter).IsAssignableFrom(operandType))
      {
        name = new Tuple<string, int>(TextResources.OperandTemplateSource_ParametersName, 1);
      }
      else
      {
        name = new Tuple<string, int>(TextResources.OperandTemplateSource_OperandsName, 0);
      }
      
      return name;
    }
  }
}
