/*
 * Common base for interrupt behaviours: the public Test methods gate on Enabled and delegate to
 * the subclass's TestInternal overloads, so a disabled behaviour returns false and sets expired to
 * false. Subclasses also state the always-block and never-block guarantees.
 */
using System;
using System.ComponentModel;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;


namespace DALLETRA.TransformFramework.InterruptBehaviours
{

    [Serializable()]
    public abstract class InterruptBehaviourBase : IInterruptBehaviour
    {

        #region Constructors

        protected InterruptBehaviourBase() : base()
        {
            // New behaviours start enabled.
            Enabled = true;
        }
        #endregion Constructors


        #region IInterruptBehaviour Members

        [LocalizedDescription(typeof(TextResources), "LD_InterruptBehaviourBase_Description")]
        public abstract string Description { get; }

        [LocalizedDescription(typeof(TextResources), "LD_InterruptBehaviourBase_Enabled")]
        public virtual bool Enabled { get; set; }

        public bool Test(out bool expired)
        {
            // The assignment expression both sets expired, as an out parameter requires, and
            // yields false as the result.
            return Enabled ? TestInternal(out expired) : ((expired = false));
        }

        public bool Test<T>(T data, out bool expired)
        {
            return Enabled ? TestInternal(data, out expired) : ((expired = false));
        }

        [Browsable(false)]
        public virtual IInterruptBehaviour ReplacementBehaviour { get; protected set; }

        [Browsable(false)]
        public abstract bool WillAlwaysBlockWhenEnabled { get; }

        [Browsable(false)]
        public abstract bool WillNeverBlockWhenEnabled { get; }

        #endregion


        protected abstract bool TestInternal(out bool expired);
        protected abstract bool TestInternal<T>(T data, out bool expired);

    }

}
