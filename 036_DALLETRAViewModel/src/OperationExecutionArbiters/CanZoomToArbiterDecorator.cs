/*
 * Zoom arbiter decorator that allows execution only while the base class holds a non-null Message.
 * An optional callback runs on every check that allows execution.
 */
using System;
using System.Windows;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
    internal sealed class CanZoomToArbiterDecorator : ZoomOperationArbiterDecorator
    {
        /// <summary>
        /// Optional; the three-argument constructor passes null, and then checks run no callback.
        /// </summary>
        Action m_callback;

        public CanZoomToArbiterDecorator(
              OperationExecutionArbiter arbiter
            , IMediator mediator
            , IMostRecentMessageCache cache)
            : this(arbiter, mediator, cache, null)
        {}

        public CanZoomToArbiterDecorator(
              OperationExecutionArbiter arbiter
            , IMediator mediator
            , IMostRecentMessageCache cache
            , Action callback)
            : base(arbiter, mediator, cache)
        {
            this.m_callback = callback;
        }

        /// <summary>
        /// The callback runs during the CanExecute check itself, on each call that returns true,
        /// not when the operation executes.
        /// </summary>
        protected override bool CanExecuteInternal(object param)
        {
            bool canExecute = this.Message != null;

            if (canExecute && this.m_callback != null)
                this.m_callback();

            return canExecute;
        }
    }
}
