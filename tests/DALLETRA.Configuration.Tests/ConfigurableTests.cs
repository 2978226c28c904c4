using System;
using System.Runtime.Serialization;
using DALLETRA.Configuration;
using DALLETRA.Serialization;
using Xunit;

namespace DALLETRA.Configuration.Tests
{
    /// <summary>
    /// The class must be Serializable for the remoting round trip in
    /// RemotedCopyHidesValuesButKnowsItIsConfigured.
    /// </summary>
    [Serializable]
    public class SampleConfigurable : ConfigurableBase
    {
        public override string Description
        {
            get { return "sample"; }
        }

        public string User
        {
            get { return GetValue<string>("User"); }
        }

        protected override IConfigurableMetadata[] GetMetadataInternal()
        {
            // "User" is the only known name, and the validator makes an empty string count as not
            // configured.
            return new[] { CreateMetadata<string>("User", new NonEmptyStringValidator()) };
        }

        protected override void PersistValuesForRemoting()
        {
        }

        protected override void ClearPersistedRemotingValues()
        {
        }
    }

    public class ConfigurableTests
    {
        [Fact]
        public void SavedValuesAreThereInTheNextRun()
        {
            var user = Guid.NewGuid().ToString();
            var configurable = new SampleConfigurable();
            configurable.SetValue("User", user);
            configurable.Save();

            // A fresh AppDomain loads the settings anew, as the next run of the program does.
            var domain = AppDomain.CreateDomain("next run", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // The delegate runs inside the new domain and passes its result back through
                // SetData, because a string crosses the domain boundary by value.
                domain.DoCallBack(ReadUser);
                Assert.Equal(user, domain.GetData("User"));
            }
            finally
            {
                // Unloading in finally keeps a failed assertion from leaving the second domain
                // alive.
                AppDomain.Unload(domain);
            }
        }

        static void ReadUser()
        {
            AppDomain.CurrentDomain.SetData("User", new SampleConfigurable().User);
        }

        [Fact]
        public void ValuesAreCheckedAgainstMetadata()
        {
            var configurable = new SampleConfigurable();

            // A value of the wrong type and a name with no metadata both throw.
            Assert.Throws<InvalidOperationException>(() => configurable.SetValue("User", 5));
            Assert.Throws<InvalidOperationException>(() => configurable.SetValue("Nobody", "x"));

            // SetValue accepts an empty string, but IsConfigured rejects it.
            configurable.SetValue("User", "");
            Assert.False(configurable.IsConfigured());
            configurable.SetValue("User", "someone");
            Assert.True(configurable.IsConfigured());
        }

        [Fact]
        public void RemotedCopyHidesValuesButKnowsItIsConfigured()
        {
            var configurable = new SampleConfigurable();
            configurable.SetValue("User", "someone");
            var remoting = new StreamingContext(StreamingContextStates.Remoting);

            var copy = SerializationUtil.DeserializeFromBytes<SampleConfigurable>(
                SerializationUtil.SerializeToBytes(configurable, remoting), remoting);

            // Under a Remoting context the copy carries no values, yet it still reports the
            // configured state.
            Assert.Null(copy.User);
            Assert.True(copy.IsConfigured());
            Assert.Equal("someone", configurable.User);
        }
    }
}
