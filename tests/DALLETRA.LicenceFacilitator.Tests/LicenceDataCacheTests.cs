using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.LicenceFacilitator;
using Xunit;

namespace DALLETRA.LicenceFacilitator.Tests
{
    // The licensing stand-in refuses every key and activation, so these tests stay on the
    // refusing side of the licence checks.
    public class LicenceDataCacheTests
    {
        /// <summary>
        /// Every key is refused here, so each test stays on the refusing side of the checks.
        /// </summary>
        private const string Key = "AAAAA-BBBBB-CCCCC-DDDDD-EEEEE";

        [Fact]
        public void AnUnvalidatedKeyMakesNoRecordAndNoLicence()
        {
            var cache = new LicenceDataCache();
            ILicenceData data;

            // When the key is not valid, data stays null and the cache keeps no record of the key.
            Assert.Equal(LicenceDataResult.KeyIsNotValid, cache.CreateLicenceData(Key, false, "Jo Smith", Guid.NewGuid(), out data));
            Assert.Null(data);
            Assert.False(cache.KeyExists(Key));
            Assert.Null(cache.CreateLicence());
        }

        [Fact]
        public void ActivationIsRejectedAndTheRecordStaysPending()
        {
            var data = new LicenceData(Key, true, "Jo  Smith", null, false, LicenceOption.EditorUsage);
            data.Update();
            // Update sets the status, which is PendingActivation before any activation.
            Assert.Equal(LicenceStatus.PendingActivation, data.Status);

            ActivationOutcome outcome = data.Activate();

            Assert.Equal(ActivationResult.ActivationRejected, outcome.Result);
            // A rejected activation leaves ActivationKey unset.
            Assert.Null(data.ActivationKey);
            // An activation key the licensing client does not accept makes the record invalid.
            data.ActivationKey = "forged";
            data.Update();
            Assert.Equal(LicenceStatus.Invalid, data.Status);
        }

        [Fact]
        public void AStoredRecordIsReadBackButGivesNoLicenceUntilActivated()
        {
            var settings = new LicenceSettings();
            // The stored licence list is shared with real settings, so it is kept here and
            // restored in finally.
            List<LicenceData> previous = settings.Licences;
            try
            {
                settings.Licences = new List<LicenceData> { new LicenceData(Key, false, "Jo Smith", Guid.NewGuid(), true, LicenceOption.AllUserOptions) };
                settings.Save();

                var cache = new LicenceDataCache();
                ILicenceData data;
                // KeyExists ignores case.
                Assert.True(cache.KeyExists(Key.ToLowerInvariant()));
                // Creating data for a stored key returns KeyExists and adds no second record;
                // Single below relies on that.
                Assert.Equal(LicenceDataResult.KeyExists, cache.CreateLicenceData(Key, false, "Jo Smith", null, out data));
                Assert.Equal("Jo Smith", cache.GetLicenceData().Single().UserDisplayName);
                Assert.False(cache.KeyIsActivated(Key));
                Assert.Null(cache.CreateLicence());
            }
            finally
            {
                // The stored list may be null; in that case it is restored as an empty list.
                settings.Licences = previous ?? new List<LicenceData>();
                settings.Save();
            }
        }
    }
}
