/*
 * Provides an interrupt behaviour that is hidden from users and whose test always returns true
 * without ever expiring, so it blocks whenever it is enabled.
 */
namespace DALLETRA.TransformFramework.InterruptBehaviours {

using System;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;

[Serializable]
[InterruptBehaviour(UserFacing = false)]
public sealed class PauseBehaviour : InterruptBehaviourBase {

    public PauseBehaviour() {
    }

    protected override bool TestInternal(out bool expired) {
        expired = false;
        return true;
    }
    /// <summary>
    /// The data is ignored and the result is the same as the parameterless test.
    /// </summary>
    protected override bool TestInternal<T>(T data, out bool expired) {
        return TestInternal(out expired);
    }
    public override string Description {
        get { return TextResources.InterruptBehaviourDescription_Always; }
    }
    public override bool WillAlwaysBlockWhenEnabled {
        get { return true; }
    }
    public override bool WillNeverBlockWhenEnabled {
        get { return false; }
    }

}
}
