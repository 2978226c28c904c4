/*
 * Defines the check that decides whether an operation may run for a given parameter. The default
 * implementation allows every call.
 */
namespace DALLETRA.MvvmCore
{
    public abstract class OperationExecutionArbiter
    {
        protected OperationExecutionArbiter()
        {
        }

        public abstract bool CanExecute(object param);
    }

    public sealed class DefaultOperationExecutionArbiter : OperationExecutionArbiter
    {
        public DefaultOperationExecutionArbiter()
        {
        }

        public override bool CanExecute(object param)
        {
            // The parameter is ignored.
            return true;
        }
    }
}
