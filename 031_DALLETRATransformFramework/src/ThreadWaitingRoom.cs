/*
 * Parks threads that an interrupt test decides to stop, and lets other threads read or edit a
 * parked thread's data before releasing it. Enter registers a state creator for the calling
 * thread, runs the manager's test, then removes the creator; if Block ran on that thread
 * meanwhile, a BlockedThreadState is recorded and the thread waits on its handle. Release sets
 * handles and removes entries, and the woken thread disposes its state, raising Blocked before the
 * wait and Released after it. Both per-thread dictionaries are guarded by locking the dictionary
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DALLETRA.Common;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Server.Services;
using DALLETRA.TypeConversion;
using DALLETRA.Events;

namespace DALLETRA.TransformFramework
{

    public class ThreadWaitingRoom : IThreadWaitingRoom
    {

        public ThreadWaitingRoom(IInterruptible interruptible)
        {
            ArgumentValidator.CheckForNullReference(interruptible, "interruptible");

            Interruptible = interruptible;
        }


        #region Thread Management

        /// <summary>
        /// Maps a thread id to its recorded state; a null value means Block ran when that thread
        /// had no creator registered, and such entries never cause a wait. Entries leave only
        /// through Release, Release(threadId) or Dispose.
        /// </summary>
        private Dictionary<Int32, BlockedThreadState> m_threadIndexedBlockedThreadStates = new Dictionary<int, BlockedThreadState>();
        /// <summary>
        /// Maps a thread id to the factory Block uses; an entry exists only while that thread is
        /// inside the manager's test in Enter.
        /// </summary>
        private Dictionary<Int32, Func<BlockedThreadState>> m_threadIndexedBlockedThreadStateCreators = new Dictionary<int, Func<BlockedThreadState>>();

        protected IInterruptible Interruptible { get; private set; }

        public void Enter(IInterruptManager manager, string interruptibleName)
        {
            Dictionary<Int32, Func<BlockedThreadState>> blockedThreadStateCreators = m_threadIndexedBlockedThreadStateCreators;
            Int32 threadId = Thread.CurrentThread.ManagedThreadId;
            lock (blockedThreadStateCreators)
            {
                // The creator is registered before the test so that a Block during it can find
                // this thread's entry; the lambda defers building the state until blocking is
                // actually decided.
                blockedThreadStateCreators[threadId] = () => new BlockedThreadState(interruptibleName);
            }

            manager.Test(Interruptible);

            lock (blockedThreadStateCreators)
            {
                // Removing the creator closes the window: a later Block on this thread stores a
                // null entry instead of a state.
                blockedThreadStateCreators.Remove(threadId);
            }

            // Null when no state was recorded for this thread, in which case nothing waits and no
            // events fire.
            BlockedThreadState blockedThreadState = WaitIfNecessary();
            if (blockedThreadState != null)
            {
                // Released is raised only when a real state existed, that is, when the thread
                // actually waited.
                OnReleased(threadId);
            }
        }

        public T Enter<T>(IInterruptManager manager, T data, string interruptibleName)
        {
            Dictionary<Int32, Func<BlockedThreadState>> blockedThreadStateCreators = m_threadIndexedBlockedThreadStateCreators;
            Int32 threadId = Thread.CurrentThread.ManagedThreadId;
            lock (blockedThreadStateCreators)
            {
                // Null data yields a state built from the static type T; non-null data yields a
                // state built around the value itself.
                blockedThreadStateCreators[threadId] = () => data == null ? new BlockedThreadState(interruptibleName, typeof(T)) : new BlockedThreadState(interruptibleName, data);
            }

            manager.Test(Interruptible, data);

            lock (blockedThreadStateCreators)
            {
                blockedThreadStateCreators.Remove(threadId);
            }

            BlockedThreadState blockedThreadState = WaitIfNecessary();
            if (blockedThreadState != null)
            {
                OnReleased(threadId);
            }

            // When the thread was parked, the state's Data is returned in place of the argument,
            // cast back to T; otherwise the argument passes through unchanged.
            return blockedThreadState == null ? data : (T)blockedThreadState.Data;
        }

        private BlockedThreadState WaitIfNecessary()
        {
            BlockedThreadState blockedThreadState;
            bool found;
            Dictionary<Int32, BlockedThreadState> blockedThreadStates = m_threadIndexedBlockedThreadStates;
            Int32 threadId = Thread.CurrentThread.ManagedThreadId;
            lock (blockedThreadStates)
            {
                // Only the lookup is locked; if the wait below held this dictionary, no Release
                // could take the lock to wake the thread.
                found = blockedThreadStates.TryGetValue(threadId, out blockedThreadState);
            }

            if (found && blockedThreadState != null)
            {
                OnBlocked(threadId);
                // Blocks until SetWaitHandle sets this handle from Release, Release(threadId) or
                // Dispose.
                blockedThreadState.WaitHandle.WaitOne();
                // The waiting thread owns the handle's disposal, once its wait has ended.
                blockedThreadState.Dispose();
            }

            return blockedThreadState;
        }

        /// <summary>
        /// Called by Block while it holds the states lock, and takes the creators lock second;
        /// Enter only ever takes the creators lock alone, so the two locks are never taken in the
        /// opposite order.
        /// </summary>
        private Func<BlockedThreadState> GetBlockedThreadStateCreator(Int32 threadId)
        {
            Dictionary<Int32, Func<BlockedThreadState>> blockedThreadStateCreators = m_threadIndexedBlockedThreadStateCreators;
            lock (blockedThreadStateCreators)
            {
                Func<BlockedThreadState> blockedThreadStateCreator;
                return blockedThreadStateCreators.TryGetValue(threadId, out blockedThreadStateCreator) ? blockedThreadStateCreator : null;
            }
        }

        #endregion

        #region IInterruptible Members

        /// <summary>
        /// Keys by the current thread id, so it must run on the thread being blocked; outside
        /// Enter's test window it stores null, which WaitIfNecessary treats as no wait.
        /// </summary>
        public void Block()
        {
            var threadId = Thread.CurrentThread.ManagedThreadId;
            Dictionary<Int32, BlockedThreadState> blockedThreadStates = m_threadIndexedBlockedThreadStates;
            lock (blockedThreadStates)
            {
                Func<BlockedThreadState> blockedThreadStateCreator = GetBlockedThreadStateCreator(threadId);
                blockedThreadStates[threadId] = blockedThreadStateCreator == null ? null : blockedThreadStateCreator();
            }
        }

        /// <summary>
        /// Wakes every recorded thread and empties the states dictionary, null entries included.
        /// </summary>
        public void Release()
        {
            SetAllWaitHandles();
        }

        /// <summary>
        /// Wakes one thread and removes its entry; an unknown id does nothing.
        /// </summary>
        public void Release(int threadId)
        {
            SetWaitHandle(threadId);
        }

        public IInterruptBehaviour InterruptBehaviour
        {
            get
            {
                return Interruptible.InterruptBehaviour;
            }

            set
            {
                Interruptible.InterruptBehaviour = value;
            }
        }

        public virtual ThreadData GetData(int threadId)
        {
            var bts = GetDataSupportingBlockedThreadState(threadId);
            if (bts == null)
                return null;

            var info = bts.GetInfo();
            return Convert(info);
        }

        /// <summary>
        /// Finds the property named by the path in the state's info and returns its children
        /// converted; null when there is no data-supporting state or no such property.
        /// </summary>
        public virtual ThreadData[] GetPropertyValues(int threadId, string[] hierarchicalParentPropertyName)
        {
            var bts = GetDataSupportingBlockedThreadState(threadId);
            if (bts != null)
            {
                var info = bts.GetInfo();
                var propertyInfo = info.Find(hierarchicalParentPropertyName);
                if (propertyInfo != null)
                    return Convert(propertyInfo.Children).ToArray();
            }

            return null;
        }

        public virtual SetDataResult SetData(int threadId, string[] hierarchicalPropertyName, string data)
        {
            var bts = GetDataSupportingBlockedThreadState(threadId);
            var succeeded = false;
            string value = null;
            string formattedValue = null;

            if (bts != null)
            {
                var info = bts.GetInfo();
                var propertyInfo = info.Find(hierarchicalPropertyName);
                if (propertyInfo != null)
                {
                    var failed = false;
                    // The string is converted to the property's declared DataType; a failed
                    // conversion leaves the property untouched.
                    var propData = ConverterFactory.Convert(data, propertyInfo.DataType, out failed);
                    if (!failed)
                    {
                        propertyInfo.Data = propData;
                        // Make sure the value has been updated successfully
                        succeeded = Object.Equals(propData, propertyInfo.Data);
                        // Reading Data back and comparing detects setters that ignore or alter the
                        // value; only a confirmed change clears the info's children.
                        if (succeeded)
                            info.ClearChildren();
                    }

                    // The current value is reported whether or not the update took effect; with no
                    // state or no property, both values stay null and Succeeded is false.
                    value = ConvertToString(propertyInfo);
                    formattedValue = ConvertToStringAndFormat(propertyInfo);
                }
            }

            // Return success if the value was updated, and then return the updated value.
            return new SetDataResult() { Succeeded = succeeded, UpdatedValue = value, UpdatedFormattedValue = formattedValue };
        }

        private static System.Collections.Generic.IEnumerable<ThreadData> Convert(InterruptibleDataInfo[] infos)
        {
            foreach (var info in infos)
                yield return Convert(info);
        }

        private static ThreadData Convert(InterruptibleDataInfo info)
        {
            return new ThreadData()
            {
                Category = info.Category,
                Name = info.Name,
                Key = info.Key,
                TypeName = info.ActualDataType.FullName,
                IsReadOnly = info.IsReadOnly,
                HasDataMembers = info.HasChildren,
                Value = ConvertToString(info),
                FormattedValue = ConvertToStringAndFormat(info),
                IsNullable = info.CanBeNullified,
                IsNull = info.Data == null,
            };
        }

        private static string ConvertToString(InterruptibleDataInfo info)
        {
            bool failed;
            var value = (string)ConverterFactory.Convert(info.Data, typeof(string), out failed);
            return value;
        }

        /// <summary>
        /// A null value prints as the Null text resource, a string abc as "abc" in quotes, a value
        /// with children as its text in braces, and an int 5 as 5; the string check comes first, so
        /// strings never get braces.
        /// </summary>
        private static string ConvertToStringAndFormat(InterruptibleDataInfo info)
        {
            var value = ConvertToString(info);
            if (value == null)
                return TextResources.Null;
            if (typeof(string).IsAssignableFrom(info.DataType))
                return String.Format("\"{0}\"", value);
            if (info.HasChildren)
                return String.Format("{{{0}}}", value);
            return value;
        }

        /// <summary>
        /// Absent entries, null entries and states without data all give null, so callers need only
        /// one check.
        /// </summary>
        private BlockedThreadState GetDataSupportingBlockedThreadState(int threadId)
        {
            BlockedThreadState bts;
            Dictionary<Int32, BlockedThreadState> blockedThreadStates = m_threadIndexedBlockedThreadStates;
            lock (blockedThreadStates)
            {
                var found = blockedThreadStates.TryGetValue(threadId, out bts);
                if (!found || bts == null || !bts.SupportsData)
                    return null;
            }

            return bts;
        }

        #endregion

        #region IKeyedEventPublisher<InterruptibleEvent> Members

        private readonly KeyedEventPublisher<InterruptibleEvent> m_interruptibleEventPublisher = new KeyedEventPublisher<InterruptibleEvent>(
            (InterruptibleEvent[])Enum.GetValues(typeof(InterruptibleEvent))
        );

        public void Subscribe(InterruptibleEvent eventKey, IKeyedEventSubscriber<InterruptibleEvent> subscriber)
        {
            m_interruptibleEventPublisher.Subscribe(eventKey, subscriber);
        }

        public void Unsubscribe(InterruptibleEvent eventKey, IKeyedEventSubscriber<InterruptibleEvent> subscriber)
        {
            m_interruptibleEventPublisher.Unsubscribe(eventKey, subscriber);
        }

        public bool SupportsEvent(InterruptibleEvent eventKey)
        {
            return m_interruptibleEventPublisher.SupportsEvent(eventKey);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Replaces a null entry for the current thread with a newly created state; with no entry
        /// it returns null and adds nothing, and an existing state is returned as is.
        /// </summary>
        private BlockedThreadState GetBlockedThreadState(Func<BlockedThreadState> btsCreator)
        {
            BlockedThreadState bts;
            Dictionary<Int32, BlockedThreadState> blockedThreadStates = m_threadIndexedBlockedThreadStates;
            lock (blockedThreadStates)
            {
                bts = null;
                Int32 threadId = Thread.CurrentThread.ManagedThreadId;
                if (blockedThreadStates.TryGetValue(threadId, out bts) && bts == null)
                {
                    bts = btsCreator();
                    blockedThreadStates[threadId] = bts;
                }
            }

            return bts;
        }

        private void SetAllWaitHandles()
        {
            Dictionary<Int32, BlockedThreadState> blockedThreadStates = m_threadIndexedBlockedThreadStates;
            lock (blockedThreadStates)
            {
                // Takes and removes the first entry until none remain, because removing entries
                // inside a foreach would invalidate the enumerator.
                while (blockedThreadStates.Count > 0)
                {
                    var kvp = blockedThreadStates.First();
                    SetWaitHandle(kvp.Value);
                    blockedThreadStates.Remove(kvp.Key);
                }
            }
        }

        private void SetWaitHandle(Int32 threadId)
        {
            Dictionary<Int32, BlockedThreadState> blockedThreadStates = m_threadIndexedBlockedThreadStates;
            lock (blockedThreadStates)
            {
                BlockedThreadState bts;
                if (blockedThreadStates.TryGetValue(threadId, out bts))
                {
                    SetWaitHandle(bts);
                    blockedThreadStates.Remove(threadId);
                }
            }
        }

        private void SetWaitHandle(BlockedThreadState bts)
        {
            // Null entries have no handle; the callers simply remove them.
            if (bts != null)
            {
                bts.WaitHandle.Set();
                // The waiting thread disposes the state after its wait returns, so the handle
                // stays valid until then.
            }
        }


        private void OnBlocked(int threadId)
        {
            RaiseEvent(InterruptibleEvent.Blocked, threadId);
        }

        private void OnReleased(int threadId)
        {
            RaiseEvent(InterruptibleEvent.Released, threadId);
        }

        private void RaiseEvent(InterruptibleEvent eventKey, int threadId)
        {
            var ea = new EventArgs<int>(threadId);
            m_interruptibleEventPublisher.Fire(eventKey, Interruptible, ea, true);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposing wakes and forgets all waiting threads; nothing else is torn down.
        /// </summary>
        public void Dispose()
        {
            SetAllWaitHandles();
        }

        #endregion

    }

}
