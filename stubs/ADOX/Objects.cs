// Plain stand-in for the ADOX COM interop, written from DALLETRA's callers: tables, columns, indexes
// and the provider-specific column properties, holding the values set on them.
using System.Collections.Generic;

namespace ADOX
{
    public enum DataTypeEnum
    {
        adInteger = 3,
        adBoolean = 11,
        adVarWChar = 202,
        adLongVarWChar = 203
    }

    public class Table
    {
        private readonly Columns m_columns = new Columns();
        private readonly Indexes m_indexes = new Indexes();

        public string Name { get; set; }

        public Columns Columns
        {
            get { return m_columns; }
        }

        public Indexes Indexes
        {
            get { return m_indexes; }
        }
    }

    public class Column
    {
        private readonly Properties m_properties = new Properties();

        public string Name { get; set; }

        public DataTypeEnum Type { get; set; }

        public int DefinedSize { get; set; }

        public Catalog ParentCatalog { get; set; }

        public Properties Properties
        {
            get { return m_properties; }
        }
    }

    public class Index
    {
        private readonly Columns m_columns = new Columns();

        public string Name { get; set; }

        public bool PrimaryKey { get; set; }

        public bool Unique { get; set; }

        public Columns Columns
        {
            get { return m_columns; }
        }
    }

    public class Properties
    {
        private readonly Dictionary<string, Property> m_items = new Dictionary<string, Property>();

        /// <summary>A property is made on first use by name.</summary>
        public Property this[object item]
        {
            get
            {
                // Unlike ADOX, which raises an error for an unknown name and also accepts an
                // ordinal, this makes the property and casts to string.
                string name = (string)item;
                Property property;
                if (!m_items.TryGetValue(name, out property))
                {
                    property = new Property(name);
                    m_items[name] = property;
                }
                return property;
            }
        }
    }

    public class Property
    {
        internal Property(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public object Value { get; set; }
    }
}
