namespace DALLETRA.MvvmCore
{
    /// <summary>
    /// Adds one condition to another arbiter: the operation may run only when the decorated
    /// arbiter allows it and CanExecuteInternal does too.
    /// </summary>
    public abstract class ArbiterDecoratorBase : OperationExecutionArbiter
    {
        protected ArbiterDecoratorBase(OperationExecutionArbiter arbiter)
        {
            if (arbiter == null)
                throw new System.ArgumentNullException("arbiter");
            m_arbiter = arbiter;
        }

        public sealed override bool CanExecute(object param)
        {
            return m_arbiter.CanExecute(param) && CanExecuteInternal(param);
        }

        protected abstract bool CanExecuteInternal(object param);

        private readonly OperationExecutionArbiter m_arbiter;
    }
}
