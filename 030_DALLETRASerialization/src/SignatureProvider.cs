using System;
using System.Security.Cryptography;
using System.Text;

namespace DALLETRA.Serialization
{
    /// <summary>
    /// Signs an object graph with a hash of its state encoding (see <see cref="StateSignatureAttribute"/>).
    /// </summary>
    public sealed class SignatureProvider : ISignatureProvider
    {
        public string GetSignature(object graph)
        {
            var encoding = new ObjectGraphStateEncoder().GetEncoding(graph, Encoding.UTF8);

            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(encoding));
            }
        }
    }
}
