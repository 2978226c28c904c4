// Stand-in for SoftActivate.Licensing, written from DALLETRA's caller: the layout of a licence key
// (character groups, encoding, data and validation fields). It only records the layout it is given.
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
        private readonly Dictionary<string, KeyField> m_dataFields = new Dictionary<string, KeyField>();
        private readonly Dictionary<string, KeyField> m_validationFields = new Dictionary<string, KeyField>();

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

        public void AddDataField(string name, LicenseKeyFieldType type, int sizeInBits, int offsetInBits)
        {
            m_dataFields[name ?? string.Empty] = new KeyField(type, sizeInBits, offsetInBits);
        }

        public void AddValidationField(string name, LicenseKeyFieldType type, int sizeInBits, int offsetInBits)
        {
            m_validationFields[name ?? string.Empty] = new KeyField(type, sizeInBits, offsetInBits);
        }

        internal bool HasDataField(string name)
        {
            return m_dataFields.ContainsKey(name ?? string.Empty);
        }

        internal bool HasValidationField(string name)
        {
            return m_validationFields.ContainsKey(name ?? string.Empty);
        }

        private sealed class KeyField
        {
            public KeyField(LicenseKeyFieldType type, int sizeInBits, int offsetInBits)
            {
                Type = type;
                SizeInBits = sizeInBits;
                OffsetInBits = offsetInBits;
            }

            public LicenseKeyFieldType Type { get; private set; }

            public int SizeInBits { get; private set; }

            public int OffsetInBits { get; private set; }
        }
    }
}
