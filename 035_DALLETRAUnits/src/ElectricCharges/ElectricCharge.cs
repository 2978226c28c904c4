using System;
using DALLETRA.Units.ElectricCurrents;
using DALLETRA.Units.Times;

namespace DALLETRA.Units.ElectricCharges
{
    /// <summary>
    ///     An abstract representation of a unit of electric charge.
    /// </summary>
    [Serializable]
    [Dimensionality(typeof (ElectricCurrent), 1)]
    [Dimensionality(typeof (Time), 1)]
    public abstract class ElectricCharge : LinearUnit<Coulomb>
    {
        /// <summary>
        /// The Dimensionality attributes declare charge as current times time: ampere to the first
        /// power times second to the first power.
        /// </summary>
        protected ElectricCharge() { }
        protected ElectricCharge(double value) : base(value) { }
    }
}
