using System;


namespace DALLETRA.TransformFramework.Privileges
{
    /// <summary>
    /// Abstract base class for privileges of a monitorable character, e.g. session lifetime, engine CPU time-per-request.
    /// </summary>
    [Serializable]
    public abstract class AlertPrivilege : PrivilegeBase
    {
        #region Constructors

        protected AlertPrivilege()
        {
        }

        #endregion Constructors


        #region Events

        /// <summary>
        /// An event to communicate expiry of the privilege.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler Expired;

        /// <summary>
        /// Signals an expiry event.
        /// </summary>
        protected void OnExpired(EventArgs e)
        {
            EventHandler listeners;

            // Copies the delegate first, so a handler removed after the null check cannot make the
            // call fail.
            listeners = Expired;
            if (listeners != null)
            {
                listeners(this, e);
            }
        }

        #endregion Events
    }
}
