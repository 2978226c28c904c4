/*
 * Abstract family for frequency units, converting linearly through Hertz, with time to the −1
 * power. For example, 3 kHz times 1000 gives 3000 Hz.
 */
using System;
using DALLETRA.Units;
using DALLETRA.Units.Times;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Frequencies
{
    /// <summary>
    /// Represents a unit of frequency.
    /// </summary>
    [Serializable, Dimensionality(typeof(Time), -1)]
    public abstract class Frequency : LinearUnit<Hertz>
    {
        protected Frequency() { }

        protected Frequency(double value) : base(value)
        {
        }
    }
}
