/*
 * Applies a chosen math operation to two stored doubles when "Calculate" fires. "A", "B" and
 * "Operator" only store values, through properties that are also editable as settings and persist
 * between calculations. "Calculate" reads all three together under SyncLock, evaluates them and
 * sends the double on "Result". Exceptions from the operation become a formatted error through
 * Throw, except TransformException, which is dropped.
 */
using System;
using System.ComponentModel;

using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Extensions;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.Math
{
  [FeatureAttribute(
      ResourceType = typeof(TextResources),
      UserFacing = true,
      TemplateNameKey = "Template_Calculator",
      DescriptionKey = "Description_Calculator")]
  [FeatureCategoryAttribute(typeof(TextResources), "Category_Math")]
  [FeatureConnectorDescription("A", typeof(TextResources), "FCD_Calculator_A")]
  [FeatureConnectorDescription("B", typeof(TextResources), "FCD_Calculator_B")]
  [FeatureConnectorDescription("Operator", typeof(TextResources), "FCD_Calculator_Operator")]
  [FeatureConnectorDescription("Calculate", typeof(TextResources), "FCD_Calculator_Calculate")]
  [FeatureConnectorDescription("Result", typeof(TextResources), "FCD_Calculator_Result")]
  [Serializable]
  public class Calculator
    : ConnectorHost
  {
    [NonSerialized]
    private ISocket m_resultSocket;

    /// <summary>
    /// The operands and operator are serialized, unlike the cached socket.
    /// </summary>
    private double m_a;
    private double m_b;

    private MathOperator m_mathOperator;


    public Calculator()
    { }


    public Calculator(string name)
      : base(name)
    { }


    protected override void AddDefaultPlugs()
    {
      base.AddDefaultPlugs();

      AddPlug<double>("A", SetA);
      AddPlug<double>("B", SetB);
      AddPlug<MathOperator>("Operator", SetOperator);
      AddPlug("Calculate", Calculate);
    }

    protected override void AddDefaultSockets()
    {
      base.AddDefaultSockets();

      AddSocket<double>("Result");
    }


    protected ISocket ResultSocket
    {
      get
      {
        if (m_resultSocket == null)
        {
          m_resultSocket = GetSocketByName("Result");
        }
        return m_resultSocket;
      }
    }


    [LocalizedDescription(typeof(TextResources), "LD_Calculator_A")]
    [DefaultValue(0d)]
    public double A
    {
      get
      {
        return m_a;
      }
      set
      {
        // Every setter takes SyncLock, so a write cannot interleave with the snapshot taken in
        // Calculate.
        lock (SyncLock)
        {
          m_a = value;
        }
      }
    }

    protected virtual void SetA(double data)
    {
      A = data;
    }


    [LocalizedDescription(typeof(TextResources), "LD_Calculator_B")]
    [DefaultValue(0d)]
    public double B
    {
      get
      {
        return m_b;
      }
      set
      {
        lock (SyncLock)
        {
          m_b = value;
        }
      }
    }

    protected virtual void SetB(double data)
    {
      B = data;
    }


    [LocalizedDescription(typeof(TextResources), "LD_Calculator_Operator")]
    [DefaultValue(MathOperator.Add)]
    public MathOperator Operator
    {
      get
      {
        return m_mathOperator;
      }
      set
      {
        lock (SyncLock)
        {
          m_mathOperator = value;
        }
      }
    }

    protected virtual void SetOperator(MathOperator mathOperator)
    {
      Operator = mathOperator;
    }


    protected virtual void Calculate()
    {
      double a,
             b,
             result;

      MathOperator mathOperator;
      // All three values are read under one lock, so a concurrent SetA, SetB or SetOperator cannot
      // mix old and new values in one calculation.
      lock (SyncLock)
      {
        a = A;
        b = B;
        mathOperator = Operator;
      }

      Exception exception = null;
      try
      {
        result = Calculate(a, b, mathOperator);
      }
      catch (TransformException)
      {
        // If a transform exception is encountered, it means it is already
        // handled
        return;
      }
      catch (Exception ex)
      {
        exception = ex;
        // When an exception occurred, NaN only fills the variable; the error is reported instead
        // of sending a result.
        result = Double.NaN;
      }

      if (exception == null)
      {
        TriggerSocket(ResultSocket, result);
      }
      else
      {
        string message = String.Format(
          TextResources.ErrMsg_MathOperationFailed, mathOperator, a, b);
        Throw(message, exception, true);
      }
    }

    /// <summary>
    /// Negate, SquareRoot, AbsoluteValue, the trigonometric operators, Ceiling, Floor and Factorial
    /// use only a. Double arithmetic mostly returns special values instead of throwing: 1/0 gives
    /// +Infinity, and 0/0 and Sqrt(-1) give NaN, all of which are sent on Result.
    /// </summary>
    private double Calculate(double a, double b, MathOperator mathOperator)
    {
      double result;
      switch (mathOperator)
      {
        case MathOperator.Add:
          result = (a + b);
          break;
        case MathOperator.Subtract:
          result = (a - b);
          break;
        case MathOperator.Multiply:
          result = (a * b);
          break;
        case MathOperator.Divide:
          result = (a / b);
          break;
        case MathOperator.Negate:
          result = (-a);
          break;
        case MathOperator.SquareRoot:
          result = System.Math.Sqrt(a);
          break;
        case MathOperator.ToThePower:
          result = System.Math.Pow(a, b);
          break;
        case MathOperator.LogToBase:
          // This is the logarithm of a in base b. For example, a=8 and b=2 gives 3.
          result = System.Math.Log(a, b);
          break;
        case MathOperator.AbsoluteValue:
          result = System.Math.Abs(a);
          break;
        case MathOperator.Sine:
          result = System.Math.Sin(a);
          break;
        case MathOperator.Cosine:
          result = System.Math.Cos(a);
          break;
        case MathOperator.Tangent:
          result = System.Math.Tan(a);
          break;
        case MathOperator.ArcSine:
          result = System.Math.Asin(a);
          break;
        case MathOperator.ArcCosine:
          result = System.Math.Acos(a);
          break;
        case MathOperator.ArcTangent:
          result = System.Math.Atan(a);
          break;
        case MathOperator.Round:
          // b is truncated to a digit count, and midpoints round away from zero. For example,
          // a=2.5 with b=0.7 gives 0 digits and a result of 3, and a=-2.5 gives -3. Digit counts
          // outside 0 to 15 make Math.Round throw ArgumentOutOfRangeException, which Calculate
          // reports as a failed operation.
          result = System.Math.Round(a, (int) b, MidpointRounding.AwayFromZero);
          break;
        case MathOperator.Max:
          result = System.Math.Max(a, b);
          break;
        case MathOperator.Min:
          result = System.Math.Min(a, b);
          break;
        case MathOperator.Modulus:
          // The remainder takes the sign of a: -7 % 3 gives -1, and 7.5 % 2 gives 1.5.
          result = (a % b);
          break;
        case MathOperator.Factorial:
          result = Calculator.Factorial(a);
          break;
        case MathOperator.Ceiling:
          result = System.Math.Ceiling(a);
          break;
        case MathOperator.Floor:
          result = System.Math.Floor(a);
          break;
        default:
          result = Double.NaN;
          Throw(TextResources.ErrMsg_UnknownMathOperator);
          break;
      }

      return result;
    }

    /// <summary>
    /// Accepts only whole numbers. A value of 5.5 truncates to 5, which differs from 5.5, so
    /// InvalidOperationException is thrown and Calculate reports it as a failed operation. A value
    /// of 5.0 passes and is handed to the Factorial extension on int.
    /// </summary>
    private static double Factorial(double arg)
    {
      int i = (int) arg;
      if (i != arg)
      {
        throw new InvalidOperationException();
      }

      return i.Factorial();
    }
  }
}
