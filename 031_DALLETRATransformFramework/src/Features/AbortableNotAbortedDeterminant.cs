/*
 * Evaluates true only while the IAbortable target is set and has not been aborted, and false for a
 * missing target.
 */
using System;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features
{
  [Serializable]
  public class AbortableNotAbortedDeterminant : DeterminantBase<IAbortable>
  {
    public AbortableNotAbortedDeterminant(IAbortable target)
    {
      Target = target;
    }

    protected override bool Evaluate()
    {
      var taskExec = Target;
      return taskExec != null && !taskExec.Aborted;
    }
  }
}
