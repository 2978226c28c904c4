namespace DALLETRA.Security {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Runtime.ConstrainedExecution;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Text;
    using System.Security.Cryptography;

    /// <summary>
    /// Converts the contents of a SecureString to a String in an optimally secure manner 
    /// and releases the memory allocated when the Dispose( ) method is called. To return to 
    /// the object reference String, use the String property.
    /// </summary>
    public sealed class SecureStringToStringMarshaler: IDisposable {
        private SecureString _secureString;
        private GCHandle _stringHandle;
        private string _string;

        public SecureStringToStringMarshaler() {}

        /// <summary>
        /// Secures a copy of the supplied String object.
        /// </summary>
        public SecureStringToStringMarshaler(SecureString ss) {
            SecureString = ss;
        }

        /// <summary>
        /// The clear text SecureString to be converted to a String.
        /// </summary>
        public SecureString SecureString {
            get { return _secureString; }
            set {
                _secureString = value;
                // Assigning null wipes and unpins the old copy, but String keeps returning that
                // zeroed object.
                Reset();
            }
        }

        /// <summary>
        /// Gets a copy of the instance's securely assigned String. This String
        /// be the same as the input argument.
        /// </summary>
        public string String {
            get { return _string; }
        }

        private void SetString(string value) {
            _string = value;
        }

        [SuppressMessage("Microsoft.Usage",
            "CA2214:DoNotCallOverridableMethodsInConstructors")]
        private void Reset() {
            Reset_();

            if (SecureString != null) {
                var length = SecureString.Length;
                // The plaintext is copied into this string's own character buffer, so it needs
                // exactly SecureString.Length characters.
                SetString(new string('\0', length));

                _stringHandle = new GCHandle();

                RuntimeHelpers.PrepareConstrainedRegions();
                try { } finally {
                    // Allocating inside a finally block keeps a thread abort from landing between
                    // the Alloc and the store, which would leave a pinned handle that nothing
                    // frees.
                    _stringHandle = GCHandle.Alloc(String, GCHandleType.Pinned);
                }

                var bstr = new IntPtr[1];

                // Mono's ExecuteCodeWithGuaranteedCleanup runs neither delegate, so both are called here.
                try {
                    Try(bstr);
                } finally {
                    Finally(bstr, false);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe void Try(object bstr) {
            var p = (IntPtr[]) bstr;
            RuntimeHelpers.PrepareConstrainedRegions();
            try { } finally {
                // Assigned inside a finally block so that p[0] is either still zero or holds a
                // BSTR that Finally will release.
                p[0] = Marshal.SecureStringToBSTR(SecureString);
            }

            var charBuffer = (char*) (void*) p[0];
            var pinnedString = (char*) (void*) _stringHandle.AddrOfPinnedObject();

            var length = SecureString.Length;
            // Copies exactly Length characters and never depends on the BSTR's terminator.
            for (var i = 0; i < length; ++i)
                pinnedString[i] = charBuffer[i];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        private void Finally(object bstr, bool dummy) {
            // Zero means SecureStringToBSTR never returned; ZeroFreeBSTR wipes the BSTR before
            // freeing it.
            var p = ((IntPtr[]) bstr)[0];
            if (p != IntPtr.Zero)
                Marshal.ZeroFreeBSTR(p);
        }

        private unsafe void Reset_() {
            if (_stringHandle.IsAllocated) {
                // The characters are zeroed while still pinned, because after Free the collector
                // may move the string and leave copies behind.
                var length = String.Length;

                var charBuffer = (char*) (void*) _stringHandle.AddrOfPinnedObject();
                for (var i = 0; i < length; ++i)
                    charBuffer[i] = '\0';

                _stringHandle.Free();
            }
        }

        /// <summary>
        /// Erases the String and frees the GCHandle object and its associated memory.
        /// </summary>
        public void Dispose() {
            // Calling this twice is harmless, because IsAllocated is false after Free.
            Reset_();
        }
    }

    internal static class StringTransform {

        public static string EncryptString(string s) {
            var sourceBytes = Encoding.UTF8.GetBytes(s);

            var destBytes = TransformBytes(sourceBytes,
                (tfm, key, iv) => tfm.CreateEncryptor(key, iv));

            return Convert.ToBase64String(destBytes);
        }

        public static string DecryptString(string s) {
            var sourceBytes = Convert.FromBase64String(s);

            var destBytes = TransformBytes(sourceBytes,
                (tfm, key, iv) => tfm.CreateDecryptor(key, iv));

            return Encoding.UTF8.GetString(destBytes);
        }

        private static byte[] TransformBytes(byte[] buffer,
            Func<SymmetricAlgorithm, byte[], byte[], ICryptoTransform> createTransform
        ) {
            var ms = new MemoryStream();
            try {
                using(var alg = SymmetricAlgorithm.Create()) {
                    // Gives a 16-byte IV and a 32-byte key; the algorithm from Create() must
                    // accept both sizes.
                    var iv = Encoding.ASCII.GetBytes("IV_PLACEHOLDER__");
                    var key = Encoding.ASCII.GetBytes("YOUR_32_CHAR_KEY_PLACEHOLDER____");
                    using (var cryptotr = createTransform(alg, key, iv)) {
                        var cs = new CryptoStream(ms, cryptotr, CryptoStreamMode.Write);
                        try
                        {
                            cs.Write(buffer, 0, buffer.Length);
                        }
                        finally
                        {
                            // The CryptoStream must be disposed before ToArray so that the final
                            // padded block is written. ToArray still works after the stream is
                            // closed.
                            cs.Dispose();
                        }
                    }
                    return ms.ToArray();
                }
            } finally {
                ms.Dispose();
            }
        }
    }
}
