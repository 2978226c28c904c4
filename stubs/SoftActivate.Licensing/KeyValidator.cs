// Stand-in for SoftActivate.Licensing, written from DALLETRA's caller: checks a licence key against a
// template. The stand-in holds no signature verifier, so it refuses every key, and a key that has not
// validated yields no data.
using System;

namespace SoftActivate.Licensing
{
    public class KeyValidator
    {
        private readonly KeyTemplate m_template;

        public KeyValidator(KeyTemplate template, string key)
        {
            if (template == null)
                throw new ArgumentNullException("template");
            m_template = template;
        }

        public void SetValidationData(string fieldName, string value)
        {
            if (!m_template.HasValidationField(fieldName))
                throw new ArgumentException("The key template has no validation field of that name.", "fieldName");
        }

        /// <summary>
        /// Always false: the stand-in validates no key.
        /// </summary>
        public bool IsKeyValid()
        {
            return false;
        }

        public int QueryIntKeyData(string fieldName)
        {
            if (!m_template.HasDataField(fieldName))
                throw new ArgumentException("The key template has no data field of that name.", "fieldName");
            throw new InvalidOperationException("The licence key is not valid.");
        }
    }
}
