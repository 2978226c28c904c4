/*
 * Immutable outcome of a provision attempt, carrying either a resource or a failure reason. The
 * success constructor leaves the reason null, and the failure constructor leaves the resource at
 * its default.
 */
namespace DALLETRA.ResourceProvision
{
    public struct ResourceProviderResult<T>
    {
        #region Fields
        /// <summary>
        /// A default-constructed value has Failed false, a default Resource and a null
        /// FailureReason, so it reads as a success.
        /// </summary>
        private bool m_failed;
        private T m_resource;
        private string m_failureReason;
        #endregion

        #region Interface

        public ResourceProviderResult(T resource)
        {
            m_failed = false;
            m_resource = resource;
            m_failureReason = null;
        }
        /// <summary>
        /// Failed is set even when failureReason is null or empty, so callers should test Failed
        /// rather than the reason.
        /// </summary>
        public ResourceProviderResult(string failureReason)
        {
            m_failed = true;
            m_resource = default(T);
            m_failureReason = failureReason;
        }
        public bool Failed 
        {
            get
            {
                return m_failed;
            }
        }
        public T Resource
        {
            get
            {
                return m_resource;
            }
        }
        public string FailureReason
        {
            get
            {
                return m_failureReason;
            }
        }

        #endregion
    }
}
