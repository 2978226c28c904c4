namespace DALLETRA.ViewModel.Licence
{
    using System;
    using System.ComponentModel.Composition;

    using MEFedMVVM.ViewModelLocator;

    using DALLETRA.LicenceFacilitator;
    using DALLETRA.ViewModel.Services;

    /// <summary>
    /// The <see cref="Licence"/> type.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(ILicence))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class Licence : ILicence
    {
        #region Static Fields

        /// <summary>
        /// Shared empty array returned by ClientIds when no licence could be read, avoiding a new
        /// allocation on each call.
        /// </summary>
        private static readonly Guid[] s_emptyClientIds = new Guid[] { };

        #endregion

        #region Fields

        private ILicence m_cacheLicence;

        #endregion
        #region Interface

        /// <summary>
        /// Initializes a new instance of the <see cref="Licence"/> class.
        /// </summary>
        public Licence()
        {
            // The licence is read only once, here. This shared instance never re-reads the cache,
            // so later changes to the cache are not seen.
            this.GetLicenceFromCache();
        }

        #endregion
        #region ILicence - Implementation

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description
        {
            get
            {
                return this.GetLicenceValue(l => l.Description, string.Empty);
            }
        }

        /// <summary>
        /// Gets the licensed to.
        /// </summary>
        public string LicensedTo
        {
            get
            {
                return this.GetLicenceValue(l => l.LicensedTo, string.Empty);   
            }
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        public string Key
        {
            get
            {
                return this.GetLicenceValue(l => l.Key, string.Empty);  
            }
        }

        /// <summary>
        /// Gets a value indicating whether is trial licence.
        /// </summary>
        public bool IsTrialLicence
        {
            get
            {
                // With no licence every member falls back to the most restrictive answer: trial,
                // invalid, no options supported, empty strings and expiry now.
                return this.GetLicenceValue(l => l.IsTrialLicence, true);   
            }
        }

        /// <summary>
        /// Gets the expiry date.
        /// </summary>
        public DateTime? ExpiryDate
        {
            get
            {
                // DateTime.Now is evaluated on every call, even when a licence exists, because the
                // default argument is built before GetLicenceValue runs.
                return this.GetLicenceValue(l => l.ExpiryDate, (DateTime?)DateTime.Now);
            }
        }

        /// <summary>
        /// Returns a value indicating whether the specified <see cref="LicenceOption"/>
        /// is supported by the licence.
        /// </summary>
        /// <param name="option">The <see cref="LicenceOption"/> to query.</param>
        /// <returns>A value indicating whether the specified <see cref="LicenceOption"/>
        /// is supported by the licence.</returns>
        public bool Supports(LicenceOption option)
        {
            return this.GetLicenceValue(l => l.Supports(option), false);
        }

        /// <summary>
        /// Gets the client id.
        /// </summary>
        public Guid[] ClientIds
        {
            get
            {
                return this.GetLicenceValue(l => l.ClientIds, s_emptyClientIds);
            }
        }

        /// <summary>
        /// Occurs when this instance is invalidated.
        /// </summary>
        public event EventHandler Invalidated
        {
            add
            {
                // Without a licence, subscribing and unsubscribing are silently ignored and the
                // handler is never raised.
                this.PerformLicenceAction(l => l.Invalidated += value);
            }

            remove
            {
                this.PerformLicenceAction(l => l.Invalidated -= value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is invalid.
        /// </summary>
        public bool IsInvalid
        {
            get
            {
                return this.GetLicenceValue(l => l.IsInvalid, true);
            }
        }

        #endregion
        #region Private methods

        private void PerformLicenceAction(Action<ILicence> action)
        {
            // Reads the field once, so the null check and the call use the same reference.
            ILicence l = this.m_cacheLicence;

            if (l != null)
            {
                action(l);
            }
        }

        private T GetLicenceValue<T>(Func<ILicence, T> func, T defaultValue)
        {
            ILicence l = this.m_cacheLicence;

            if (l != null)
            {
                return func.Invoke(l);
            }
            else
            {
                return defaultValue;
            }
        }

        private void GetLicenceFromCache()
        {
            LicenceDataCache cache = new LicenceDataCache();

            this.m_cacheLicence = cache.CreateLicence();
        }

        #endregion
    }
}
