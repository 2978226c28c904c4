/*
 * Carries startup settings: an optional log writer, an operation timeout value and a switch for
 * using it. Both timeout settings have defaults.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace DALLETRA.FrameworkAdapter
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("0DF62F15-D6FC-4ED0-A4F0-3D66511CB26E")]
    [ProgId("DALLETRA.StartupArgs")]
    [ComVisible(true)]
    public sealed class StartupArgs : IStartupArgs
    {
        /// <summary>
        /// Defaults set OperationTimeout to 10000 and turn UseOperationTimeout on. Log stays null
        /// until a caller assigns it.
        /// </summary>
        public StartupArgs()
        {
            OperationTimeout = 10000;
            UseOperationTimeout = true;
        }

        public TextWriter Log { get; set; }

        public Int32 OperationTimeout { get; set; }

        public Boolean UseOperationTimeout { get; set; }
    }
}
