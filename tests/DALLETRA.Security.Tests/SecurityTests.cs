using System.Security;
using DALLETRA.Security;
using Xunit;

namespace DALLETRA.Security.Tests
{
    public class SecurityTests
    {
        [Fact]
        public void SecureStringIsReadAsTextAndErasedOnDispose()
        {
            var secure = new SecureString();
            foreach (char c in "pässword")
                secure.AppendChar(c);

            string text;
            using (var marshaler = new SecureStringToStringMarshaler(secure))
            {
                text = marshaler.String;
                Assert.Equal("pässword", text);
            }

            // Disposing overwrites the string's own characters in place, so the text read earlier
            // now holds eight NUL characters, one for each character of "pässword".
            Assert.Equal(new string('\0', 8), text);
        }

        [Fact]
        public void EncryptedTextDecryptsToTheOriginal()
        {
            string encrypted = StringTransform.EncryptString("Exception: öops");

            Assert.DoesNotContain("öops", encrypted);
            Assert.Equal("Exception: öops", StringTransform.DecryptString(encrypted));
        }
    }
}
