using DALLETRA.LicenceFacilitator;
using System;

namespace DALLETRA.FrameworkAdapter
{
#pragma warning disable 1591

    /// <summary>
    /// Exactly one of three states: not found (default constructor), a known status, or an expiring
    /// licence with its remaining time.
    /// </summary>
    public sealed class LicenceQueryResult
    {
        public LicenceQueryResult()
        {
            NotFound = true;
        }

        /// <summary>
        /// Expiring is refused here because that status must come with a remaining time through the
        /// TimeSpan constructor.
        /// </summary>
        public LicenceQueryResult(LicenceStatus status)
            : this()
        {
            if (status == LicenceStatus.Expiring)
            {
                throw new ArgumentException();
            }

            NotFound = false;
            Status = status;
        }

        /// <summary>
        /// Status is always Expiring on this path; RemainingTime is set only here and stays
        /// null otherwise.
        /// </summary>
        public LicenceQueryResult(TimeSpan remainingTime)
            : this()
        {
            NotFound = false;
            Status = LicenceStatus.Expiring;
            RemainingTime = remainingTime;
        }

        public Boolean NotFound { get; private set; }

        public LicenceStatus? Status { get; private set; }
        
        public TimeSpan? RemainingTime { get; private set; }
    }

#pragma warning restore 1591
}
