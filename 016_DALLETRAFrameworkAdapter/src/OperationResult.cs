/*
 * Holds the outcome of an operation as an immutable status, an error flag and an optional data
 * payload. COM clients reach it only through IOperationResult.
 */
using System;
using System.Runtime.InteropServices;

namespace DALLETRA.FrameworkAdapter
{
#pragma warning disable 1591

    /// <summary>
    /// With ClassInterfaceType.None, no class interface is generated for COM, so COM callers see
    /// only the IOperationResult members.
    /// </summary>
    [ComVisible(true)]
    [Guid("BF65CAB5-7241-4AA1-B36C-4E1208065811")]
    [ProgId("DALLETRA.OperationResult")]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class OperationResult : IOperationResult
    {
        /// <summary>
        /// Is internal, so only this assembly creates results, and the setters are private.
        /// </summary>
        internal OperationResult(
            OperationStatus status, Boolean errorsEncountered, Object data)
        {
            Status = status;
            ErrorsEncountered = errorsEncountered;
            Data = data;
        }

        public OperationStatus Status { get; private set; }

        public Boolean ErrorsEncountered { get; private set; }

        public Object Data { get; private set; }
    }

#pragma warning restore 1591
}
