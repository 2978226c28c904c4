/*
 * Keeps a count of how many blocks cover each channel index and reports the runs of channels that
 * no block covers. Adding or removing a block changes the count of every channel in its inclusive
 * range and marks the cached free ranges stale, so GetFreeRanges rebuilds them only on its first
 * call after a change.
 */
using System.Collections.Generic;

namespace DALLETRA.OrthogonalRouter {
    internal sealed class BlockedRangeMonitor {
        /// <summary>
        /// One entry per channel index from 0 to ChannelBoundaryCount - 1, each starting at zero.
        /// </summary>
        private Dictionary<int, int> m_indexedBlocks;
        private ChannelRange[] m_cachedFreeRanges;
        private bool m_changed = true;

        public BlockedRangeMonitor(int channelBoundaryCount) {
            ChannelBoundaryCount = channelBoundaryCount;
            m_indexedBlocks = new Dictionary<int, int>(channelBoundaryCount);
            for(int i = 0; i < channelBoundaryCount; i++) {
                m_indexedBlocks[i] = 0;
            }
        }

        public int ChannelBoundaryCount { get; private set; }

        public void AddBlock(ChannelRange range) {
            m_changed = true;

            // Both ends are inclusive; an index with no entry makes the dictionary indexer throw
            // KeyNotFoundException.
            for(int i = range.FromChannel; i <= range.ToChannel; i++) {
                m_indexedBlocks[i]++;
            }
        }

        public void RemoveBlock(ChannelRange range) {
            m_changed = true;

            for(int i = range.FromChannel; i <= range.ToChannel; i++) {
                m_indexedBlocks[i]--;
            }
        }

        public ChannelRange[] GetFreeRanges() {
            if(m_changed) {
                var ranges = new List<ChannelRange>();
                bool creatingRange = false;
                var currentRange = new ChannelRange();

                // Example with 5 channels and only channel 2 blocked: the scan yields {From 0, To
                // 2} and {From 3, To 5}, so To is the first blocked index after a run, or
                // ChannelBoundaryCount for a run reaching the end.
                for(int i = 0; i < ChannelBoundaryCount; i++) {
                    int blockCount = m_indexedBlocks[i];

                    if(blockCount == 0) {
                        if(!creatingRange) {
                            currentRange = new ChannelRange { FromChannel = i };
                            creatingRange = true;
                        }
                    } else if(creatingRange) {
                        currentRange.ToChannel = i;
                        ranges.Add(currentRange);
                        creatingRange = false;
                    }
                }

                if(creatingRange) {
                    currentRange.ToChannel = ChannelBoundaryCount;
                    ranges.Add(currentRange);
                }

                m_cachedFreeRanges = ranges.ToArray();
                m_changed = false;
            }

            return m_cachedFreeRanges;
        }
    }
}
