using System;
using System.Threading;
using DALLETRA.TransformFramework.Privileges;
using DALLETRA.Units.Times;
using Xunit;

namespace DALLETRA.TransformFramework.Tests
{
    public class PrivilegeTests
    {
        [Fact]
        public void HostPrivilegesLimitConcurrentSessionsPerIdentity()
        {
            // TwoSessionAcquirer is named as the PrivilegeAcquirer in App.config.
            Assert.True(HostPrivileges.RequestStartSession("user"));
            // The third concurrent session for one identity is refused while two are open.
            Assert.True(HostPrivileges.RequestStartSession("user"));
            Assert.False(HostPrivileges.RequestStartSession("user"));

            // Ending one session frees a place for the next request.
            HostPrivileges.EndSession("user");
            Assert.True(HostPrivileges.RequestStartSession("user"));

            // Both open sessions are ended so the static HostPrivileges count does not carry into
            // other tests.
            HostPrivileges.EndSession("user");
            HostPrivileges.EndSession("user");
        }

        [Fact]
        public void ASessionTimesOutWhenItsLifetimeElapses()
        {
            var timedOut = new ManualResetEvent(false);
            var privileges = new SessionPrivileges();
            privileges.SessionTimedOut += (s, e) => timedOut.Set();

            // The session has a 50 ms lifetime. The wait below allows 5 seconds for the timeout
            // event.
            privileges.SetSessionLifetime(new Lifetime { LifetimePeriod = new Millisecond(50) });

            Assert.True(timedOut.WaitOne(5000));
        }

        [Fact]
        public void ErrorsAreAllowedOnlyWithAnErrorIterationPrivilege()
        {
            var privileges = new SessionPrivileges();
            // With no error iteration setting, an error is refused and the session terminates.
            Assert.Equal(PrivilegeRequestResult.DenyAndTerminate, privileges.RequestErrorIterationPrivilege());

            // Unlimited iterations grant every request.
            privileges.SetProjectErrorIterations(new UnlimitedIterations());
            Assert.Equal(PrivilegeRequestResult.Grant, privileges.RequestErrorIterationPrivilege());
        }
    }
}
