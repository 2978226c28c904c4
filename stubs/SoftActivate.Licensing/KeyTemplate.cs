// Stand-in for SoftActivate.Licensing, written from DALLETRA's caller: the layout of a licence key
// (character groups, encoding, data and validation fields). It keeps the names of the fields it is given.
using System;
using System.Collections.Generic;

namespace SoftActivate.Licensing
{
    public enum LicenseKeyEncoding
    {
        Encoding25Chars
    }

    public enum LicenseKeyFieldType
    {
        Integer,
        String
    }

    public class KeyTemplate
    {
        private readonly HashSet<string> m_dataFields = new HashSet<string>();
        private readonly HashSet<string> m_validationFields = new HashSet<string>();

        public int CharactersPerGroup { get; set; }

        public int NumberOfGroups { get; set; }

        public LicenseKeyEncoding Encoding { get; set; }

        public string GroupSeparator { get; set; }

        public int DataSize { get; set; }

        public int SignatureSize { get; set; }

        internal string PublicKey { get; private set; }

        public void SetPublicKey(string publicKey)
        {
            PublicKey = publicKey;
        }

        /// <summary>
        /// Keeps only the name; the library also lays out the key by type, size and offset.
        /// </summary>
        public void AddDataField(string name, LicenseKeyFieldType type, int sizeInBits, int offsetInBits)
        {
            m_dataFields.Add(name ?? string.Empty);
        }

        public void AddValidationField(string name, LicenseKeyFieldType type, int sizeInBits, int offsetInBits)
        {
            m_validationFields.Add(name ?? string.Empty);
        }

        internal bool HasDataField(string name)
        {
            return m_dataFields.Contains(name ?? string.Empty);
        }

        internal bool HasValidationField(string name)
        {
            return m_validationFields.Contains(name ?? string.Empty);
        }
    }
}
