/*
 * Keeps only a hash of a password and checks candidate passwords against it, with every read and
 * write guarded by the inherited SyncLock. The constructor stores the hash of the empty string, so
 * the stored hash is never null and PasswordSet starts false. SetPassword replaces the hash only
 * when the old password passes TestPassword, and while no password is set any old password passes.
 * Setting a null or empty new password stores the empty-string hash again and clears PasswordSet.
 */
namespace DALLETRA.TransformFramework {
using System;
using System.Security;
using System.Security.Cryptography;
using DALLETRA.Common;
using DALLETRA.Security;
using System.Text;
using DALLETRA.TransformFramework.Server;

[Serializable]
class EncryptedPassword : SyncCoordinator, IPasswordCoordinator {
    public EncryptedPassword() {
        // A null SecureString hashes as the empty string, so this is the same digest an empty
        // password would produce.
        m_hashedPassword = ComputeHash(null, GetAlgorithm());
    }

    public bool PasswordSet {
        get { lock (SyncLock) return m_passwordSet; }
    }

    public bool SetPassword(SecureString newPassword, SecureString oldPassword) {
        lock (SyncLock) {
            HashAlgorithm ha = GetAlgorithm();
            // C# lock is re-entrant for the same thread, so the private TestPassword can read
            // PasswordSet, which locks again, without deadlocking.
            bool match = TestPassword(oldPassword, ha);
            if (match)
                m_hashedPassword = ComputeHash(newPassword, ha, out m_passwordSet);
            return match;
        }
    }

    /// <summary>
    /// A new instance is created on each call. Because the constructor also calls this, an override
    /// must not depend on state that a subclass constructor sets.
    /// </summary>
    protected virtual HashAlgorithm GetAlgorithm() {
        return new SHA256Managed();
    }

    public bool TestPassword(SecureString password) {
        lock (SyncLock) {
            HashAlgorithm ha = GetAlgorithm();
            return TestPassword(password, ha);
        }
    }

    /// <summary>
    /// This always throws, so callers must use the overload that takes the password.
    /// </summary>
    public bool TestPassword() {
        throw new NotSupportedException();
    }

    /// <summary>
    /// While no password is set every candidate is accepted. Otherwise digests must match in length
    /// and in every byte.
    /// </summary>
    private bool TestPassword(SecureString password, HashAlgorithm algorithm) {
        if (!PasswordSet)
            return true;
        byte[] ha = ComputeHash(password, algorithm);
        int len = ha.Length;
        if (len != m_hashedPassword.Length)
            return false;
        for (int i = 0; i < len; i++) {
            if (ha[i] != m_hashedPassword[i])
                return false;
        }
        return true;
    }

    private static byte[] ComputeHash(SecureString ss, HashAlgorithm algorithm) {
        bool dummy;
        return ComputeHash(ss, algorithm, out dummy);
    }

    private static byte[] ComputeHash(SecureString ss, HashAlgorithm algorithm, out bool passwordSet) {
        using (SecureStringToStringMarshaler ssm = new SecureStringToStringMarshaler(ss)) {
            // Encoding.Unicode gives UTF-16 little-endian bytes, so "ab" becomes 4 bytes before
            // hashing, and SHA-256 returns a 32-byte digest.
            passwordSet = ssm.String != null && ssm.String != string.Empty;
            byte[] data = Encoding.Unicode.GetBytes(ssm.String ?? string.Empty);
            return algorithm.ComputeHash(data);
        }
    }
    private byte[] m_hashedPassword;
    private bool m_passwordSet;
}
}
