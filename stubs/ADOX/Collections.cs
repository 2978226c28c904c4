// Plain stand-in for the ADOX COM interop, written from DALLETRA's callers: the Tables, Columns and
// Indexes collections, which hold what is appended to them.
using System.Collections.Generic;

namespace ADOX
{
    public class Tables
    {
        private readonly List<Table> m_items = new List<Table>();

        public void Append(object item)
        {
            m_items.Add((Table)item);
        }
    }

    public class Columns
    {
        private readonly List<Column> m_items = new List<Column>();

        /// <summary>A Column keeps its own type and size; a name makes a new column of the given
        /// type and size.</summary>
        public void Append(object item, DataTypeEnum type = DataTypeEnum.adVarWChar, int definedSize = 0)
        {
            Column column = item as Column;
            if (column == null)
            {
                column = new Column { Name = (string)item, Type = type, DefinedSize = definedSize };
            }
            m_items.Add(column);
        }
    }

    public class Indexes
    {
        private readonly List<Index> m_items = new List<Index>();

        public void Append(object item)
        {
            m_items.Add((Index)item);
        }
    }
}
