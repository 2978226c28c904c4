namespace DALLETRA.TransformFramework.Privileges
{
    /// <summary>
    /// Privilege Acquirer that represents resource use privileges that are tied to no specific instance.
    /// Does not restrict resource use in any manner.
    /// </summary>
    public class AllPurposePrivilegeAcquirer : PrivilegeAcquirer
    {
        #region Constructors

        public AllPurposePrivilegeAcquirer()
        {
        }

        #endregion Constructors


        #region Public Methods

        /// <summary>
        /// Gets host privileges for a host that does not support a concurrent session restriction.
        /// </summary>
        public override HostPrivileges GetHostPrivileges(string identityName)
        {
            HostPrivileges hostPrivileges;

            hostPrivileges = new HostPrivileges();

            // int.MaxValue stands for no concurrent-session cap, since no int count can exceed it.
            hostPrivileges.ConcurrentSessionLimit = int.MaxValue;

            return hostPrivileges;
        }

        /// <summary>
        /// Gets session privileges for a session that is unrestricted with respect to session lifetime, project error iterations, etc.
        /// </summary>
        public override SessionPrivileges GetSessionPrivileges(string identityName)
        {
            SessionPrivileges sessionPrivileges;
            AlertPrivilege sessionLifetime;
            RequestPrivilege projectErrorIterations;

            sessionPrivileges = new SessionPrivileges();

            sessionLifetime = GetSessionLifetime();
            // The lifetime is passed on exactly as GetSessionLifetime returns it.
            sessionPrivileges.SetSessionLifetime(sessionLifetime);

            projectErrorIterations = GetProjectErrorIterations();
            // Iterations are set after the lifetime; the two setters are independent of each
            // other.
            sessionPrivileges.SetProjectErrorIterations(projectErrorIterations);

            return sessionPrivileges;
        }

        #endregion Public Methods


        #region Private Methods

        /// <summary>
        /// Gets a privilege that represents session lifetime.
        /// </summary>
        private AlertPrivilege GetSessionLifetime()
        {
            return null;
        }

        /// <summary>
        /// Gets a privilege that represents a constraint on the number of iterations solving for a project error.
        /// </summary>
        private RequestPrivilege GetProjectErrorIterations()
        {
            // A new instance on each call, so sessions never share one iteration privilege object.
            return new UnlimitedIterations();
        }

        #endregion Private Methods
    }
}
