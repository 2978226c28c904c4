using System;

namespace DALLETRA.TransformFramework.Features.Math
{
    /// <summary>
    /// A collection of constants that describe a specific mathematical operation.
    /// </summary>
    public enum MathOperator
    {
        /// <summary>
        /// A basic addition calculation.
        /// </summary>
        Add,

        /// <summary>
        /// A basic subtraction calculation.
        /// </summary>
        Subtract,

        /// <summary>
        /// A basic multiplication calculation.
        /// </summary>
        Multiply,

        /// <summary>
        /// A basic division calculation.
        /// </summary>
        Divide,

        /// <summary>
        /// A basic negation calculation.
        /// </summary>
        Negate,

        /// <summary>
        /// A calculation of the square root.
        /// </summary>
        SquareRoot,

        /// <summary>
        /// A calculation of the power.
        /// </summary>
        ToThePower,

        /// <summary>
        /// A calculation of the logarithm.
        /// </summary>
        LogToBase,

        /// <summary>
        /// An absolute value calculation.
        /// </summary>
        AbsoluteValue,

        /// <summary>
        /// A trigonometric sine calculation.
        /// </summary>
        Sine,

        /// <summary>
        /// A trigonometric cosine calculation.
        /// </summary>
        Cosine,

        /// <summary>
        /// A trigonometric tangent calculation.
        /// </summary>
        Tangent,

        /// <summary>
        /// A trigonometric arc-sine calculation.
        /// </summary>
        ArcSine,

        /// <summary>
        /// A trigonometric arc-cosine calculation.
        /// </summary>
        ArcCosine,

        /// <summary>
        /// A trigonometric arc-tangent calculation.
        /// </summary>
        ArcTangent,

        /// <summary>
        /// A rounding calculation.
        /// </summary>
        Round,

        /// <summary>
        /// Reports the larger of two values.
        /// </summary>
        Max,

        /// <summary>
        /// Reports the smaller of two values.
        /// </summary>
        Min,

        /// <summary>
        /// The remainder after dividing one number by another number
        /// </summary>
        Modulus,

        /// <summary>
        /// A factorial calculation.
        /// </summary>
        Factorial,

        /// <summary>
        /// Rounds numbers up if their decimal places are greater than 0
        /// </summary>
        Ceiling,

        /// <summary>
        /// Rounds all decimal number down
        /// </summary>
        Floor
    }
}
