/*
 * Arbiter decorator that allows execution only when the command parameter is a T; a null parameter
 * fails the is test.
 */
using DALLETRA.MvvmCore;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
    internal class IsCommandParameterOfTypeArbiterDecorator<T> : ArbiterDecoratorBase
    {
        public IsCommandParameterOfTypeArbiterDecorator(OperationExecutionArbiter arbiter)
            : base(arbiter)
        {}

        protected override bool CanExecuteInternal(object param)
        {
            return param is T;
        }
    }
}
