using System;
using System.Linq;

using DALLETRA.Common;


namespace DALLETRA.TransformFramework.Privileges
{
    /// <summary>
    /// Abstract base class for resource use privileges.
    /// </summary>
    [Serializable]
    public abstract class PrivilegeBase : SyncCoordinator
    {
        #region Constructors

        protected PrivilegeBase()
        {
        }

        #endregion Constructors


        #region Properties
        
        /// <summary>
        /// The date from which the privilege is valid.
        /// A null value denotes a valid starting date in the past.
        /// </summary>
        public DateTime? ValidFrom
        {
            get
            {
                return m_validFrom;
            }
            private set
            {
                lock (SyncLock)
                {
                    // Checks the new start against the current end under the lock, so a concurrent
                    // change to ValidUntil cannot yield a start later than the end. Equal dates
                    // are accepted.
                    this.CheckDateRange(value, this.ValidUntil);

                    m_validFrom = value;
                }
            }
        }
        private DateTime? m_validFrom = null;


        /// <summary>
        /// The date at which the privilege expires.
        /// A null value denotes a valid expiry date in the future.
        /// </summary>
        public DateTime? ValidUntil
        {
            get
            {
                return m_validUntil;
            }
            private set
            {
                lock (SyncLock)
                {
                    // Mirrors the ValidFrom check: the new end must not fall before the current
                    // start.
                    this.CheckDateRange(this.ValidFrom, value);

                    m_validUntil = value;
                }
            }
        }
        private DateTime? m_validUntil = null;

        #endregion Properties


        #region Public Methods
        
        /// <summary>
        /// Returns true if DateTime.Now falls within the validity period of the privilege.
        /// </summary>
        public bool IsValid()
        {
            DateTime now;
            DateTime? validFrom;
            DateTime? validUntil;
            bool validity;

            // Local time, so any stored bounds are compared as local times.
            now = DateTime.Now;

            // Both bounds are copied under one lock so they form a consistent pair, even if a
            // setter runs during the check.
            lock (SyncLock)
            {
                validFrom = this.ValidFrom;
                validUntil = this.ValidUntil;
            }

            validity = true;
            // The start is inclusive and the end exclusive. With From 09:00 and Until 10:00, the
            // privilege is valid at 09:00 and invalid at 10:00. A null bound leaves that side
            // open.
            if (validFrom.HasValue && validFrom.Value > now)
            {
                validity = false;
            }
            else if (validUntil.HasValue && validUntil.Value <= now)
            {
                validity = false;
            }

            return validity;
        }

        #endregion Public Methods


        #region Private / Protected Methods

        private void CheckDateRange(DateTime? startDate, DateTime? endDate)
        {
            if (startDate.HasValue && endDate.HasValue)
            {
                // Only a start strictly after the end is rejected. A missing bound on either side
                // skips the check.
                if (startDate.Value > endDate.Value)
                {
                    throw new ArgumentException("The date range is invalid.");
                }
            }
        }

        #endregion Private / Protected Methods
    }
}
