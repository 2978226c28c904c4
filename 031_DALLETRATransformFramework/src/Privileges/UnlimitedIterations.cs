/*
 * Request privilege with no overrides: granted when valid, else DenyAndTerminate.
 */
using System;

namespace DALLETRA.TransformFramework.Privileges
{

    [Serializable]
    public class UnlimitedIterations : RequestPrivilege
    {
    }

}
