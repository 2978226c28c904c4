using System;
using System.Threading;
using DALLETRA.Common;
using DALLETRA.Extensions;

namespace DALLETRA.TransformFramework
{
    /// <summary>
    /// Provides a state class used to identify a blocking thread and associated data information.
    /// </summary>
    internal sealed class BlockedThreadState : IDisposable
    {
        /// <summary>
        /// Instantiates a new <see cref="BlockedThreadState"/> representing the specified interruptible
        /// and without any associated data.
        /// </summary>
        /// <param name="interruptibleName">The name of the <see cref="IInterruptible"/> instance that is blocking.</param>
        /// <remarks>
        /// The <see cref="Data"/> property will return <b>null</b> and <see cref="SupportsData"/> will return <b>false</b>.
        /// </remarks>
        public BlockedThreadState(string interruptibleName)
            : this(interruptibleName, false, null)
        {
            m_dataType = null;
        }

        /// <summary>
        /// Instantiates a new <see cref="BlockedThreadState"/> representing the specified interruptible
        /// and with the specified associated data.
        /// </summary>
        /// <param name="interruptibleName">The name of the <see cref="IInterruptible"/> instance that is blocking.</param>
        /// <param name="data">The associated data.</param>
        /// <remarks>
        /// The <see cref="Data"/> property will return references to <b>data</b>
        /// and <see cref="SupportsData"/> will return <b>true</b>.
        /// </remarks>
        public BlockedThreadState(string interruptibleName, object data)
            : this(interruptibleName, true, data)
        {
            // Data must be non-null here: its runtime type is recorded, and GetType on null throws
            // NullReferenceException.
            m_dataType = data.GetType();
        }

        /// <summary>
        /// Instantiates a new <see cref="BlockedThreadState"/> representing the specified interruptible
        /// and with the specified associated data type.
        /// </summary>
        /// <param name="interruptibleName">The name of the <see cref="IInterruptible"/> instance that is blocking.</param>
        /// <param name="dataType">The type of interrupt data.</param>
        /// <remarks>
        /// The <see cref="Data"/> property will return <b>null</b>
        /// and <see cref="SupportsData"/> will return <b>true</b>.
        /// </remarks>
        public BlockedThreadState(string interruptibleName, Type dataType)
            : this(interruptibleName, true, null)
        {
            // Data stays null for this instance, so only types that pass IsNullable are accepted.
            // Any other type throws ArgumentException.
            if (!dataType.IsNullable())
            {
                throw new ArgumentException("This constructor cannot be used to represent non-nullable types.");
            }

            m_dataType = dataType;
        }

        /// <summary>
        /// Every public constructor chains here first, so the name check and the creation of
        /// WaitHandle run before any constructor-specific code.
        /// </summary>
        private BlockedThreadState(string interruptibleName, bool supportsData, object data)
        {
            ArgumentValidator.CheckForNullString(interruptibleName, "interruptibleName");

            m_interruptibleName = interruptibleName;
            SupportsData = supportsData;
            Data = data;
            // The event starts unsignalled, so a thread waiting on WaitHandle blocks until
            // something sets it.
            WaitHandle = new ManualResetEvent(false);
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="Data"/> endpoint is supported.
        /// </summary>
        /// <remarks>
        /// If <b>false</b>, calling <see cref="GetInfo"/> will throw <see cref="InvalidOperationException"/>.
        /// </remarks>
        public bool SupportsData { get; private set; }

        /// <summary>
        /// Gets the <see cref="ManualResetEvent"/> that should be signalled as soon
        /// as the subscribed thread has gathered Response data, if requested.
        /// </summary>
        public ManualResetEvent WaitHandle { get; private set; }

        /// <summary>
        /// Gets the data that has been associated with this state.
        /// </summary>
        public object Data
        {
            get
            {
                // Once GetInfo has built m_info, Data is read from the info object rather than
                // from m_data.
                if (m_info != null)
                {
                    return m_info.Data;
                }

                return m_data;
            }
            private set
            {
                m_data = value;
            }
        }

        /// <summary>
        /// Gets a <see cref="InterruptibleDataInfo"/> instance suitable for delivery to a callback server.
        /// </summary>
        /// <returns>A <see cref="InterruptibleDataInfo"/> for the current <see cref="Data"/>.</returns>
        public InterruptibleDataInfo GetInfo()
        {
            if (m_info == null)
            {
                if (!SupportsData)
                {
                    throw new InvalidOperationException("There is no associated data.");
                }

                // The info is built once and cached. With no value, it is built from the recorded
                // type only; otherwise it is built from the value itself.
                m_info = (Data == null) ? new InterruptibleDataInfo(m_dataType, m_interruptibleName, false) :
                    new InterruptibleDataInfo(Data, m_interruptibleName, false);
            }
            return m_info;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Only the wait handle is released, so waiters must not use it after disposal.
            WaitHandle.Dispose();
        }

        #endregion

        private string m_interruptibleName;
        private Type m_dataType;
        private object m_data;
        private InterruptibleDataInfo m_info;
    }
}
