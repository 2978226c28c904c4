namespace DALLETRA.TransformFramework.Features.DataAccess
{
    using System;
    using System.Data;
    using Attributes;
    using Common.Attributes;
    using Resources;
    using Server;

    /// <summary>
    /// Adds new rows to a data table.
    /// </summary>
    [Serializable]
    [Feature(
        ResourceType = typeof(TextResources),
        UserFacing = true,
        TemplateNameKey = "Template_RowCreator",
        DescriptionKey = "Description_RowCreator"
        )]
    [FeatureConnectorDescription("Row", typeof(TextResources),
        "FCD_RowCreator_Row")]
    [FeatureCategory(typeof(TextResources), "Category_DataAccess")]
    [FeatureConnectorDescription("Table", typeof(TextResources),
        "FCD_RowCreator_Table")]
    [FeatureConnectorDescription("AddRow", typeof(TextResources),
        "FCD_RowCreator_AddRow")]
    public class RowCreator : ConnectorHost
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RowCreator"/> class.
        /// </summary>
        public RowCreator()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RowCreator"/> class with the given name.
        /// </summary>
        /// <param name="name">The name of the new feature.</param>
        public RowCreator(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Adds plugs to this feature.
        /// </summary>
        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            this.AddPlug<DataTable>("Table", SetTable);
            AddPlug("AddRow", AddRow);
        }

        /// <summary>
        /// Adds sockets to this feature.
        /// </summary>
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();

            this.AddSocket<DataRow>("Row");
        }

        /// <summary>
        /// The "Row" socket.
        /// </summary>
        protected ISocket RowSocket
        {
            get
            {
                if (m_rowSocket == null)
                {
                    m_rowSocket = GetSocketByName("Row");
                }
                return m_rowSocket;
            }
        }
        [NonSerialized]
        private ISocket m_rowSocket;

        /// <summary>
        /// A default handler that reads the "Table" plug and stores the new table.
        /// </summary>
        /// <param name="table">The new table.</param>
        protected virtual void SetTable(DataTable table)
        {
            // The table is kept only in memory because it is not serialized; after reload "Table"
            // must be signalled again before "AddRow".
            m_table = table;
        }

        /// <summary>
        /// Adds a new row to the current data table.
        /// </summary>
        protected virtual void AddRow()
        {
            DataTable table = m_table;

            // Throw is assumed to stop execution here, otherwise the next line would dereference
            // null.
            if (table == null)
            {
                Throw(TextResources.ErrMsg_DataTableNotSet, true);
            }

            // NewRow only builds a row from the table's schema; it does not belong to the table
            // until Rows.Add, which can throw on constraint violations such as non-null columns
            // without defaults.
            DataRow row = table.NewRow();
            table.Rows.Add(row);
            // The row is emitted after being added so downstream features can fill its fields in
            // place.
            TriggerSocket(RowSocket, row);
        }

        [NonSerialized]
        private DataTable m_table;
    }
}
