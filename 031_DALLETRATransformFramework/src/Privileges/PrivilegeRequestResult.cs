namespace DALLETRA.TransformFramework.Privileges
{
    /// <summary>
    /// The answer to a privilege request.
    /// </summary>
    public enum PrivilegeRequestResult
    {
        /// <summary>The privilege is granted.</summary>
        Grant,

        /// <summary>The privilege is refused; the session carries on.</summary>
        Deny,

        /// <summary>The privilege is refused and the session is ended.</summary>
        DenyAndTerminate
    }
}
