using System;
using System.ComponentModel;
using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Units;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Math
{
    /// <summary>
    ///   Abstract class for calculating the product of two units.
    /// </summary>
    [Serializable]
    public abstract class UnitsProductBase : UnitsCalculator
    {
        #region Construction

        ///<summary>
        ///  Initializes a new instance.
        ///</summary>
        protected UnitsProductBase()
            : base()
        {
        }

        /// <summary>
        ///   Initializes a new instance.
        /// </summary>
        /// <param name="name">
        ///   The name of this instance.
        /// </param>
        protected UnitsProductBase(string name)
            : base(name)
        {
        }

        #endregion

        #region Connector Hookup

        /// <summary>
        ///   Provides the A plug for <see cref="UnitsCalculator.GetAPlug"/>.
        /// </summary>
        /// <returns>
        ///   A new plug that sets the A operand.
        /// </returns>
        protected override IPlug GetAPlug(string name)
        {
            return this.CreatePlug<UnitBase>(name, new GenericEventHandler<UnitBase>(SetA));
        }

        /// <summary>
        ///   Provides the B plug for <see cref="UnitsCalculator.GetBPlug"/>.
        /// </summary>
        /// <returns>
        ///   A new plug that sets the B operand.
        /// </returns>
        protected override IPlug GetBPlug(string name)
        {
            return this.CreatePlug<UnitBase>(name, new GenericEventHandler<UnitBase>(SetB));
        }

        /// <summary>
        ///   Provides the result socket for <see cref="UnitsCalculator.GetResultSocket"/>.
        /// </summary>
        /// <returns>
        ///   A new socket carrying the result.
        /// </returns>
        protected override ISocket GetResultSocket(string name)
        {
            return this.CreateSocket<UnitBase>(name);
        }

        #endregion

        /// <summary>
        ///   Gets or sets the A operand of this operation.
        /// </summary>
        [DefaultValue(null)]
        [LocalizedDescription(typeof(TextResources), "LD_UnitsProductBase_A")]
        public UnitBase A
        {
            get
            {
                return m_a;
            }
            set
            {
                // Writes are locked so Calculate sees a consistent pair of operands; the getter
                // itself does not lock.
                lock (this.SyncLock)
                {
                    this.m_a = value;
                }
            }
        }

        /// <summary>
        ///   Sets the A operand.
        /// </summary>
        protected virtual void SetA(UnitBase data)
        {
            this.A = data;
        }

        /// <summary>
        ///   Gets or sets the B operand of this operation.
        /// </summary>
        [DefaultValue(null)]
        [LocalizedDescription(typeof(TextResources), "LD_UnitsSumBase_B")]
        public UnitBase B
        {
            get
            {
                return m_b;
            }
            set
            {
                lock (this.SyncLock)
                {
                    this.m_b = value;
                }
            }
        }

        /// <summary>
        ///   Sets the B operand.
        /// </summary>
        protected virtual void SetB(UnitBase data)
        {
            this.B = data;
        }

        /// <inheritdoc/>
        protected override void Calculate()
        {
            // Both operands are copied under one lock so a concurrent SetA or SetB cannot mix old
            // and new values.
            UnitBase a, b, result;
            lock (this.SyncLock)
            {
                a = this.A;
                b = this.B;
            }
            // The check and the operation run outside the lock, on the copied values.
            this.CheckBothOperandsSet(a, b);
            result = PerformOperation(a, b);

            this.TriggerSocket<UnitBase>(this.ResultSocket, result);
        }

        /// <summary>
        ///   Performs the operation
        /// </summary>
        /// <param name="a">The first operand</param>
        /// <param name="b">The second operand</param>
        protected abstract UnitBase PerformOperation(UnitBase a, UnitBase b);

        private UnitBase m_a;
        private UnitBase m_b;
    }
}
