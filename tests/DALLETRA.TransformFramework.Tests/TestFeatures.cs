/*
 * Small Transform features and a privilege acquirer that serve as fixtures for the transform
 * framework tests. Doubler sends twice each int it receives, and Worker sets its Busy flag on
 * demand. Failer throws on each signal and has its Error socket present from the start.
 * TwoSessionAcquirer gives every identity a limit of two concurrent sessions.
 */
using System;
using DALLETRA.TransformFramework.Features;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Tests
{
    /// <summary>Doubles each int it receives at I and sends it from O.</summary>
    [Serializable]
    public class Doubler : Transform
    {
        public Doubler() { }
        public Doubler(string name) : base(name) { }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            AddPlug<int>("I", Receive);
        }

        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            AddSocket<int>("O");
        }

        private void Receive(int value)
        {
            TriggerSocket("O", value * 2);
        }
    }

    /// <summary>Becomes busy or idle when told to.</summary>
    [Serializable]
    public class Worker : Transform
    {
        public Worker(string name) : base(name) { }

        public void Work(bool busy)
        {
            Busy = busy;
        }
    }

    /// <summary>Fails on every signal, sending the error from its Error socket.</summary>
    [Serializable]
    public class Failer : Transform
    {
        public Failer(string name) : base(name) { }

        /// <summary>
        /// Returning true makes the Error socket exist by default, so the error raised by Throw can
        /// be observed without enabling it.
        /// </summary>
        protected override bool GetInitialIncludeErrorSocketValue()
        {
            return true;
        }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            AddPlug("I", Fail);
        }

        private void Fail()
        {
            Throw("it failed", true);
        }
    }
}

namespace DALLETRA.TransformFramework.Tests
{
    using DALLETRA.TransformFramework.Privileges;

    /// <summary>Allows each identity two concurrent sessions (named in App.config).</summary>
    public class TwoSessionAcquirer : PrivilegeAcquirer
    {
        /// <summary>
        /// The identity name is ignored; every caller gets the same limit of 2.
        /// </summary>
        public override HostPrivileges GetHostPrivileges(string identityName)
        {
            return new HostPrivileges { ConcurrentSessionLimit = 2 };
        }

        public override SessionPrivileges GetSessionPrivileges(string identityName)
        {
            return new SessionPrivileges();
        }
    }
}
