using DALLETRA.Common;


namespace DALLETRA.TransformFramework.Privileges
{
    /// <summary>
    /// Abstract base class for objects that retrieve privilege limits for specified identities.
    /// </summary>
    public abstract class PrivilegeAcquirer
    {
        #region Static definitions

        private static PrivilegeAcquirer m_privilegeAcquirer;

        public abstract HostPrivileges GetHostPrivileges(string identityName);

        public abstract SessionPrivileges GetSessionPrivileges(string identityName);


        static PrivilegeAcquirer()
        {
            // Resolved once, in the static constructor, so every caller of GetPrivilegeAcquirer
            // shares this single instance.
            m_privilegeAcquirer = ObjectFactory.Create<PrivilegeAcquirer>("PrivilegeAcquirer", false);

            // When the factory gives no instance under this key, fall back to an acquirer that
            // places no restrictions.
            if (m_privilegeAcquirer == null)
            {
                // Default:
                // Finite resources: no privilege restrictions.
                m_privilegeAcquirer = new AllPurposePrivilegeAcquirer();
            }
        }

        /// <summary>
        /// Retrieves a PrivilegeAcquirer.
        /// </summary>
        public static PrivilegeAcquirer GetPrivilegeAcquirer()
        {
            // Always the instance chosen by the static constructor; it is never null, because of
            // the fallback.
            return m_privilegeAcquirer;
        }

        #endregion Static definitions


        #region Constructors

        protected PrivilegeAcquirer()
        {
        }

        #endregion Constructors
    }
}
