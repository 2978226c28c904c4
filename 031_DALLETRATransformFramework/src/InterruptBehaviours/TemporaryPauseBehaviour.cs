/*
 * Non-user-facing interrupt behaviour whose test passes on every call and always marks itself
 * expired, with or without data. Because each test also reports expiry, the behaviour blocks once
 * and then lapses. For that reason it claims neither always-block nor never-block.
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.InterruptBehaviours
{
    [Serializable]
    [InterruptBehaviour(UserFacing = false)]
    public sealed class TemporaryPauseBehaviour : InterruptBehaviourBase
    {
        public TemporaryPauseBehaviour()
            : base()
        {
        }

        /// <summary>
        /// Returns the description of the behaviour.
        /// </summary>
        public override String Description
        {
            get { return TextResources.InterruptBehaviourDescription_Once; }
        }

        protected override Boolean TestInternal(out Boolean expired)
        {
            expired = true;
            return true;
        }

        protected override Boolean TestInternal<T>(T data, out Boolean expired)
        {
            return TestInternal(out expired);
        }

        public override Boolean WillAlwaysBlockWhenEnabled
        {
            get { return false; }
        }

        public override Boolean WillNeverBlockWhenEnabled
        {
            get { return false; }
        }
    }
}
