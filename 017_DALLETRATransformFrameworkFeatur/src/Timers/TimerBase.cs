using System;
using System.Threading;
using System.Xml.Serialization;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;

using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Timers
{
  /// <summary>
  /// A feature that periodically triggers a given socket, where the period is determined by a configurable
  /// time interval.
  /// </summary>
  [Serializable]
  [FeatureCategory(typeof(TextResources), "Category_Timers")]
  public abstract class TimerBase : AbortableConnectorHost, IActiveFeature, IKeyedEventSubscriber<InterruptibleEvent>
  {
    /// <summary>
    /// A flag indicating if the timer is blocked from firing.
    /// </summary>
    [NonSerialized]
    private bool m_blocked = false;

    /// <summary>
    /// The underlying timer.
    /// </summary>
    [NonSerialized]
    private System.Timers.Timer m_timer;

    /// <summary>
    /// A flag indicating if this feature is running.
    /// </summary>
    [NonSerialized]
    private bool m_isRunning = false;

    /// <summary>
    /// A flag indicating if the object has been disposed.
    /// </summary>
    [NonSerialized]
    private bool m_disposed = false;

    /// <summary>
    /// Gets the default timer interval in ms.
    /// </summary>
    /// <returns>The default interval.</returns>
    protected abstract double GetDefaultInterval();

    /// <summary>
    /// Gets the name of the plug to use for the timer interval (ms).
    /// </summary>
    /// <returns>The name of the plug to use for the timer interval (ms).</returns>
    protected abstract string GetIntervalPlugName();

    /// <summary>
    /// Gets the output socket to initialise with the host.
    /// </summary>
    /// <returns>The output socket to initialise with the host.</returns>
    protected abstract ISocket GetOutputSocket();

    /// <summary>
    /// Triggers the output socket.
    /// </summary>
    protected abstract void TriggerOutputSocket();

    /// <summary>
    /// Sets the timer interval.
    /// </summary>
    /// <param name="interval">The timer interval (ms).</param>
    protected abstract void SetInterval(double interval);

    /// <summary>
    /// The timer interval (ms).
    /// </summary>
    private double m_interval = 1000;

    /// <summary>
    /// Default constructor.
    /// </summary>
    protected TimerBase()
    {
    }

    /// <summary>
    /// Constructs a new timer with the given instance name.
    /// </summary>
    /// <param name="name">The instance name.</param>
    protected TimerBase(string name) : base(name)
    {
    }

    /// <summary>
    /// Initialise the state of the object.
    /// </summary>
    protected override void Instantiate()
    {
      base.Instantiate();

      // System.Timers.Timer rejects an interval of zero or less, so a non-positive default is
      // raised to 1 ms, e.g. 0 or -5 becomes 1.
      m_interval = GetDefaultInterval();

      // ensure sufficient interval
      if (m_interval <= 0)
      {
        m_interval = 1;
      }

      // Must follow the clamp, because InitialiseTimer copies m_interval into the timer.
      InitialiseTimer();

      // Ensure this feature is not enabled by default.
      Enabled = false;
    }

    /// <summary>
    /// Adds any necessary default plugs to the host.
    /// </summary>
    protected override void AddDefaultPlugs()
    {
      base.AddDefaultPlugs();

      string intervalPlugName = GetIntervalPlugName();
      AddPlug<double>(intervalPlugName, SetInterval);
    }

    /// <summary>
    /// Adds any necessary default sockets to the host.
    /// </summary>
    protected override void AddDefaultSockets()
    {
      base.AddDefaultSockets();

      // Add the output socket.
      ISocket output = GetOutputSocket();
      AddSocket(output);
      // Kept so Dispose and deserialisation can unsubscribe from and resubscribe to the same
      // socket.
      OutputSocket = output;

      // Abort signals on the output socket block and unblock the timer through OnEvent.
      Subscribe(output);
    }

    /// <summary>
    /// The output socket (that this component will trigger on timer elapse event.
    /// </summary>
    protected ISocket OutputSocket
    {
      get;
      private set;
    }

    /// <summary>
    /// Subscribes to the given socket or plug.
    /// </summary>
    /// <param name="publisher">The socket or plug to subscribe to.</param>
    private void Subscribe(IKeyedEventPublisher<InterruptibleEvent> publisher)
    {
      // A null publisher is ignored, so no subscription is made for it.
      if (publisher != null)
      {
        publisher.Subscribe(InterruptibleEvent.SignalToAbort, this);
        publisher.Subscribe(InterruptibleEvent.ClearAbort, this);
      }
    }

    /// <summary>
    /// Unsubscribes from the given socket or plug.
    /// </summary>
    /// <param name="publisher">The socket or plug to unsubscribe from.</param>
    private void Unsubscribe(IKeyedEventPublisher<InterruptibleEvent> publisher)
    {
      if (publisher != null)
      {
        publisher.Unsubscribe(InterruptibleEvent.SignalToAbort, this);
        publisher.Unsubscribe(InterruptibleEvent.ClearAbort, this);
      }
    }

    /// <summary>
    /// Sets the enabled state to the new value. 
    /// </summary>
    /// <param name="value">The new enabled state</param>
    /// <param name="broadcastChange">Indicates if the change should be notified to all parties</param>
    protected override void SetEnabled(bool value, bool broadcastChange)
    {
      CheckDisposed();

      // Enable or disable the component.
      base.SetEnabled(value, broadcastChange);

      // Recomputes the timer after the base enabled state has changed.
      EnableTimer();
    }

    /// <summary>
    /// Forces this feature to abort its current execution.
    /// </summary>
    public override void Abort()
    {
      base.Abort();

      // Abort alone does not set m_blocked; only SignalToAbort does. The timer state is recomputed
      // after the base abort.
      EnableTimer();
    }

    /// <summary>
    /// Enables the timer based on the specified criteria
    /// </summary>
    private void EnableTimer()
    {
      CheckDisposed();

      // Enable or disable the timer.
      if (!m_blocked)
      {
        // The timer runs only while not blocked, running and able to service operational requests.
        // Being blocked overrides the other two.
        m_timer.Enabled = IsRunning && CanServiceOperationalRequests;
      }
      else
      {
        m_timer.Enabled = false;
      }

      // Busy always mirrors whether the timer is actually ticking.
      Busy = m_timer.Enabled;
    }

    /// <summary>
    /// Stores the current interval between the triggers.
    /// </summary>
    /// <param name="context">The serialisation context.</param>
    [OnSerializing]
    private void SerialiseInterval(StreamingContext context)
    {
      // The timer is not serialised, so its live interval is copied into m_interval here;
      // InitialiseTimer reads it back after reload. Without this, a value set through Interval or
      // the plug would revert to the default on reload.
      m_interval = m_timer.Interval;
    }

    /// <summary>
    /// Restores the timer and the socket subscriptions after deserialisation.
    /// </summary>
    /// <param name="context">The context being deserialsed from</param>
    protected override void OnInstanceDeserialization(StreamingContext context)
    {
      base.OnInstanceDeserialization(context);
      // m_timer is NonSerialized and so is null after deserialisation; it must be rebuilt before
      // anything calls EnableTimer or Interval.
      InitialiseTimer();
      // Registers again for the abort events of the output socket, as AddDefaultSockets does for a
      // new instance.
      Subscribe(OutputSocket);
    }

    /// <summary>
    /// Initialises the underlying timer.
    /// </summary>
    private void InitialiseTimer()
    {
      m_timer = new System.Timers.Timer();
      m_timer.Elapsed += Timer_Elapsed;
      // m_interval is always above zero here, either clamped or copied from a live timer.
      m_timer.Interval = m_interval;

      // Disable the component until it becomes operational.
      EnableTimer();
    }

    /// <summary>
    /// Invoked when the timer expires to start a new thread in which the output socket should be triggered.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event arguments.</param>
    private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      // Each elapse starts its own thread, so if triggering takes longer than the interval,
      // triggers can overlap.
      ThreadCoordinator.GetCoordinator().StartNewThread(TriggerOutputSocket, null);
    }

    /// <summary>
    /// Provides a wrapper around TriggerOutputSocket to match the callback prototype.
    /// </summary>
    /// <param name="state">The state.</param>
    private void TriggerOutputSocket(object state)
    {
      TriggerOutputSocket();
    }

    /// <summary>
    /// Gets or sets the interval between triggers.
    /// </summary>
    protected double Interval
    {
      get
      {
        CheckDisposed();
        return m_timer.Interval;
      }
      set
      {
        CheckDisposed();

        // Ignore invalid values.
        if (value > 0)
        {
          // Values of zero or less are dropped rather than passed on, since the timer would throw
          // for them.
          m_timer.Interval = value;
        }
      }
    }

    /// <summary>
    /// Prepares the feature for execute. In this case no action is required.
    /// </summary>
    public void PrepareForExecution()
    {
      // Deliberately empty
    }

    /// <summary>
    /// Gets a value indicating whether this feature is currently running.
    /// </summary>
    /// <value><c>true</c> if already running; otherwise, <c>false</c>.</value>
    [Browsable(false)]
    public bool IsRunning
    {
      get
      {
        CheckDisposed();

        lock (SyncLock)
        {
          return m_isRunning;
        }
      }
      set
      {
        // Set the flag.
        lock (SyncLock)
        {
          // EnableTimer runs inside the lock so the flag and the timer change together. Its read
          // of IsRunning takes SyncLock again, which is allowed because the lock is re-entrant on
          // the same thread.
          m_isRunning = value;

          // Start or stop the timer.
          EnableTimer();
        }
      }
    }

    /// <summary>
    /// Method invoked when an interruptible event is published on a subscribed publisher (e.g. plug or socket).
    /// </summary>
    /// <param name="sender">Object that published the event.</param>
    /// <param name="args">Event arguments.</param>
    public void OnEvent(object sender, KeyedEventArgs<InterruptibleEvent> args)
    {
      CheckDisposed();

      switch (args.Key)
      {
        case InterruptibleEvent.ClearAbort:
          {
            // Unblock the timer.
            m_blocked = false;
            EnableTimer();
            break;
          }
        case InterruptibleEvent.SignalToAbort:
          {
            // Block the timer.
            m_blocked = true;
            EnableTimer();
            break;
          }
        default:
          {
            // Other event keys leave the timer unchanged.
            break;
          }
      }
    }

    /// <summary>
    /// Checks if the component has been disposed and throws an <see cref="ObjectDisposedException"/> if it has.
    /// </summary>
    protected void CheckDisposed()
    {
      if (m_disposed)
      {
        throw new ObjectDisposedException(GetType().Name);
      }
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources
    /// </summary>
    /// <param name="disposing">
    /// Flag to identify if this method has been called in response to a call to <see cref="IDisposable.Dispose"/> or 
    /// from within the finalizer</param>
    protected virtual void Dispose(bool disposing)
    {
      if (!m_disposed)
      {
        if (disposing)
        {
          // Disable the timer element.
          Enabled = false;

          // Unsubscribe from socket/plugs.
          Unsubscribe(OutputSocket);

          // Dispose of the timer.
          m_timer.Elapsed -= Timer_Elapsed;
          // The handler is detached before Close, so this instance no longer reacts to later
          // elapses.
          m_timer.Close();
        }

        // Set last, so the cleanup above is not rejected by CheckDisposed. After this, every
        // member that calls CheckDisposed throws, including OnEvent.
        m_disposed = true;
      }
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources
    /// </summary>
    public void Dispose()
    {
      // Perform the dispose.
      Dispose(true);

      // Supress finalization
      GC.SuppressFinalize(this);
    }
  }
}
