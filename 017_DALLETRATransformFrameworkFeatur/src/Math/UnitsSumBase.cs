/*
 * Base for binary unit calculations. A and B are set through two plugs or as properties. Calculate
 * copies both under the lock, checks that both are set, and sends the result of PerformOperation
 * on the result socket. The plug and socket creation hooks of UnitsCalculator are filled in here
 * with connectors typed as T for A, B and the result.
 */
using System;
using System.ComponentModel;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;
using DALLETRA.Units;

namespace DALLETRA.TransformFramework.Features.Math
{
    [Serializable]
    [GenericParameter("TBaseUnit", typeof(TextResources), "GPD_UnitsSumBase_TBaseUnit", MustBeSerializable = true)]
    [GenericParameter("T", typeof(TextResources), "GPD_UnitsSumBase_T", MustBeSerializable = true)]
    public abstract class UnitsSumBase<T, TBaseUnit> : UnitsCalculator
        where T : Unit<TBaseUnit>
        where TBaseUnit : Unit<TBaseUnit>
    {
        #region Fields

        /// <summary>
        /// Operands are written only under SyncLock and read together in Calculate. Change them
        /// through the A and B setters so they stay consistent with that locking.
        /// </summary>
        private T m_a;
        private T m_b;

        #endregion


        protected abstract T PerformOperation(T a, T b);


        protected UnitsSumBase()
        {
        }

        protected UnitsSumBase(string name) : base(name)
        {
        }


        protected override IPlug GetAPlug(string name)
        {
            return CreatePlug<T>(name, SetA);
        }

        protected override IPlug GetBPlug(string name)
        {
            return CreatePlug<T>(name, SetB);
        }

        protected override ISocket GetResultSocket(string name)
        {
            return CreateSocket<T>(name);
        }

        [DefaultValue(null)]
        [LocalizedDescription(typeof(TextResources), "LD_UnitsSumBase_A")]
        public T A
        {
            get { return m_a; }
            set { lock (SyncLock) m_a = value; }
        }

        protected virtual void SetA(T data)
        {
            A = data;
        }

        [DefaultValue(null)]
        [LocalizedDescription(typeof (TextResources), "LD_UnitsSumBase_B")]
        public T B
        {
            get { return m_b; }
            set { lock (SyncLock) m_b = value; }
        }

        protected virtual void SetB(T data)
        {
            B = data;
        }


        protected override void Calculate()
        {
            T a;
            T b;
            lock (SyncLock)
            {
                a = A;
                b = B;
            }
            // The pair is copied under one lock, so a concurrent SetA or SetB cannot mix an old A
            // with a new B. The check and the operation then run on the copies outside the lock,
            // and CheckBothOperandsSet sees the values before PerformOperation does.
            CheckBothOperandsSet(a, b);

            T result = PerformOperation(a, b);
            TriggerSocket(ResultSocket, result);
        }
    }
}
