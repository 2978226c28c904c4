using System;
using System.Windows.Threading;

namespace DALLETRA.MvvmCore
{
    /// <summary>
    /// Runs an action on a dispatcher after a delay. Queuing again restarts the delay
    /// and replaces the queued state.
    /// </summary>
    public sealed class DelayedDispatcherAction<T>
    {
        /// <summary>
        /// Taken in the constructor and never replaced.
        /// </summary>
        private Action<T> m_action;
        private DispatcherTimer m_timer;
        /// <summary>
        /// Only the most recent state passed to Queue is kept; earlier queued states are dropped
        /// when the timer fires.
        /// </summary>
        private T m_state;

        /// <summary>
        /// Initializes a new <see cref="DelayedDispatcherAction&lt;T&gt;"/> instance. 
        /// The default interval of pausing before executing the specified action is 350 milliseconds.
        /// Implemented with a DispatcherTimer and Dispatcher.BeginInvoke.
        /// </summary>
        public DelayedDispatcherAction(Action<T> action, Dispatcher dispatcher = null)
        {
            if (action == null)
                throw new System.ArgumentNullException("action");
            m_action = action;
            // 350 ms is the starting delay; Interval can change it later.
            CreateTimer(new System.TimeSpan(0, 0, 0, 0, 350), dispatcher);
        }

        /// <summary>
        /// Execute the action immediately.
        /// </summary>
        public void Execute(T state)
        {
            // Stopping first keeps a pending tick from running the action a second time after this
            // immediate call.
            m_timer.Stop();
            // Even "immediately" is asynchronous: the action is posted at Send priority to the
            // timer's dispatcher, not run inline.
            m_timer.Dispatcher.BeginInvoke(DispatcherPriority.Send, m_action, state);
        }

        /// <summary>
        /// The amount of time to wait before executing the queued action.
        /// </summary>
        public System.TimeSpan Interval
        {
            get { return m_timer.Interval; }
            set { m_timer.Interval = value; }
        }

        private void CreateTimer(System.TimeSpan interval, Dispatcher dispatcher)
        {
            // With no dispatcher given, the timer binds to the constructing thread's dispatcher,
            // and the action always runs on that thread.
            m_timer = new DispatcherTimer(interval, 
                                          DispatcherPriority.Send, 
                                          Timer_Tick, 
                                          dispatcher ?? Dispatcher.CurrentDispatcher) { IsEnabled = false };
        }

        private void Timer_Tick(object sender, System.EventArgs e)
        {
            // Execute stops the timer, so each Queue produces at most one run.
            Execute(m_state);
        }

        /// <summary>
        /// Queue an action after the interval.
        /// </summary>
        public void Queue(T state)
        {
            m_state = state;
            // Stop then Start restarts the full interval, so repeated calls inside the interval
            // postpone the action until calls stop for one interval.
            m_timer.Stop();
            m_timer.Start();
        }
    }
}
