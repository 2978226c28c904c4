/*
 * Privilege that answers a request by granting when valid and otherwise returning an overridable
 * denial result.
 */
using System;

namespace DALLETRA.TransformFramework.Privileges
{

    [Serializable()]
    public abstract class RequestPrivilege : PrivilegeBase
    {

        #region Constructors

        protected RequestPrivilege() : base() { }
        #endregion Constructors


        /// <summary>
        /// Subclasses may return another result on denial; the default is DenyAndTerminate.
        /// </summary>
        protected virtual PrivilegeRequestResult RequestDenialResult
        {
            get
            {
                return PrivilegeRequestResult.DenyAndTerminate;
            }
        }

        public PrivilegeRequestResult Request()
        {
            return IsGranted() ? PrivilegeRequestResult.Grant : RequestDenialResult;
        }

        /// <summary>
        /// Defaults to the inherited validity check; overrides can add conditions.
        /// </summary>
        protected virtual bool IsGranted()
        {
            return IsValid();
        }

    }

}
