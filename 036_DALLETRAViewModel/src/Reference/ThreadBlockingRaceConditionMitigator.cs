/*
 * Tracks, per thread, which interruptible objects currently block it, and turns raw block and
 * release notifications into ThreadBlocked, ThreadReblocked and ThreadReleased events. Each
 * interruptible-and-thread pair owns a BooleanRaceConditionMitigator, whose SetValue result
 * decides whether a notification takes effect. Effective blocks are appended to a per-thread list.
 * Only the head of that list is reported, so a thread blocked on several objects is reported as
 * blocked on the earliest one until that block is released.
 */
namespace DALLETRA.ViewModel.Reference
{
    using DALLETRA.Common;
    using DALLETRA.Events;
    using DALLETRA.TransformFramework.Server;
    using System;
    using System.Collections.Generic;

    internal sealed class ThreadBlockingRaceConditionMitigator
    {
        public event EventHandler<EventArgs<ThreadInterruptInfo>> ThreadBlocked;

        public event EventHandler<EventArgs<ThreadInterruptInfo>> ThreadReblocked;

        public event EventHandler<EventArgs<ThreadInterruptInfo>> ThreadReleased;

        /// <summary>
        /// Keyed first by interruptible, then by thread id. Entries are created on first use and
        /// removed only by Reset.
        /// </summary>
        private Dictionary<IInterruptible, Dictionary<int, BooleanRaceConditionMitigator>> m_interruptibles = new Dictionary<IInterruptible, Dictionary<int, BooleanRaceConditionMitigator>>();
        /// <summary>
        /// Per thread id, the infos of effective blocks in the order they were registered; the
        /// entry at index 0 is the one announced through ThreadBlocked.
        /// </summary>
        private Dictionary<int, List<ThreadInterruptInfo>> m_threads = new Dictionary<int, List<ThreadInterruptInfo>>();

        public ThreadBlockingRaceConditionMitigator()
        {
        }

        /// <summary>
        /// Drops all state without raising any events.
        /// </summary>
        public void Reset()
        {
            this.m_interruptibles.Clear();
            this.m_threads.Clear();
        }

        public void RegisterBlock(ThreadInterruptInfo info)
        {
            Dictionary<int, BooleanRaceConditionMitigator> interruptibleDictionary = this.GetInterruptibleDictionary(info.Interruptible);
            BooleanRaceConditionMitigator mitigator = this.GetMitigator(interruptibleDictionary, info.ThreadId);
            // A block on a pair that was already blocked counts as a reblock and does not add a
            // new entry to the thread list.
            bool wasBlocked = mitigator.Value;
            bool isBlocked = mitigator.SetValue(true);
            if (isBlocked)
            {
                if (wasBlocked)
                {
                    this.Reblock(info);
                }
                else
                {
                    this.Block(info);
                }
            }
        }

        public void RegisterRelease(ThreadInterruptInfo info)
        {
            Dictionary<int, BooleanRaceConditionMitigator> interruptibleDictionary = this.GetInterruptibleDictionary(info.Interruptible);
            BooleanRaceConditionMitigator mitigator = this.GetMitigator(interruptibleDictionary, info.ThreadId);
            bool wasBlocked = mitigator.Value;
            bool isBlocked = mitigator.SetValue(false);
            // A release is acted on only when the pair goes from blocked to not blocked.
            if (!isBlocked && wasBlocked)
            {
                this.Release(info);
            }
        }

        private Dictionary<int, BooleanRaceConditionMitigator> GetInterruptibleDictionary(IInterruptible interruptible)
        {
            Dictionary<int, BooleanRaceConditionMitigator> dic;
            if (!this.m_interruptibles.TryGetValue(interruptible, out dic))
            {
                dic = new Dictionary<int, BooleanRaceConditionMitigator>();
                this.m_interruptibles[interruptible] = dic;
            }
            return dic;
        }

        private BooleanRaceConditionMitigator GetMitigator(Dictionary<int, BooleanRaceConditionMitigator> dic, int threadId)
        {
            BooleanRaceConditionMitigator mitigator;
            if (!dic.TryGetValue(threadId, out mitigator))
            {
                mitigator = new BooleanRaceConditionMitigator();
                dic[threadId] = mitigator;
            }
            return mitigator;
        }

        private void Block(ThreadInterruptInfo info)
        {
            List<ThreadInterruptInfo> infoList = this.GetInfoList(info.ThreadId);
            infoList.Add(info);
            // Only the first entry announces a block; later entries wait in the list behind it.
            if (infoList.Count == 1)
            {
                this.RaiseEvent(this.ThreadBlocked, info);
            }
        }

        private void Reblock(ThreadInterruptInfo info)
        {
            List<ThreadInterruptInfo> infoList = this.GetInfoList(info.ThreadId);
            // A reblock is reported only while the thread's list holds exactly one entry.
            if (infoList.Count == 1)
            {
                this.RaiseEvent(this.ThreadReblocked, info);
            }
        }

        private void Release(ThreadInterruptInfo info)
        {
            List<ThreadInterruptInfo> infoList = this.GetInfoList(info.ThreadId);
            int index = infoList.IndexOf(info);
            infoList.RemoveAt(index);
            // Example: thread 5 blocks on A, then on B, giving [A, B] and a single
            // ThreadBlocked(A). Releasing A removes index 0, raises ThreadReleased(A), then raises
            // ThreadBlocked(B). Releasing B first instead removes index 1 and raises nothing.
            if (index == 0)
            {
                this.RaiseEvent(this.ThreadReleased, info);
                if (infoList.Count > 0)
                {
                    this.RaiseEvent(this.ThreadBlocked, infoList[0]);
                }
            }
        }

        private List<ThreadInterruptInfo> GetInfoList(int threadId)
        {
            List<ThreadInterruptInfo> list;
            if (!this.m_threads.TryGetValue(threadId, out list))
            {
                list = new List<ThreadInterruptInfo>();
                this.m_threads[threadId] = list;
            }
            return list;
        }

        private void RaiseEvent(EventHandler<EventArgs<ThreadInterruptInfo>> handler, ThreadInterruptInfo info)
        {
            if (handler != null)
            {
                handler(this, new EventArgs<ThreadInterruptInfo>(info));
            }
        }
    }
}
