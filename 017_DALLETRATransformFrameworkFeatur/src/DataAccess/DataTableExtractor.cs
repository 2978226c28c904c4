namespace DALLETRA.TransformFramework.Features.DataAccess
{
    using System;
    using System.Data;
    using Attributes;
    using Common.Attributes;
    using Resources;
    using Server;

    /// <summary>
    /// Extracts a single table from a dataset.
    /// </summary>
    [Serializable]
    [FeatureConnectorDescription("DataSet", typeof(TextResources),
        "FCD_DataTableExtractor_DataSet")]
    [Feature(
        ResourceType = typeof(TextResources),
        UserFacing = true,
        TemplateNameKey = "Template_DataTableExtractor",
        DescriptionKey = "Description_DataTableExtractor"
        )]
    [FeatureCategory(typeof(TextResources), "Category_DataAccess")]
    [FeatureConnectorDescription("Table", typeof(TextResources),
        "FCD_DataTableExtractor_Table")]
    [FeatureConnectorDescription("TableCount", typeof(TextResources),
        "FCD_DataTableExtractor_TableCount")]
    [FeatureConnectorDescription("GetTableByIndex", typeof(TextResources),
        "FCD_DataTableExtractor_GetTableByIndex")]
    [FeatureConnectorDescription("GetTableByName", typeof(TextResources),
        "FCD_DataTableExtractor_GetTableByName")]
    [FeatureConnectorDescription("NoTableName", typeof(TextResources),
        "FCD_DataTableExtractor_NoTableName")]
    [FeatureConnectorDescription("NoTableIndex", typeof(TextResources),
        "FCD_DataTableExtractor_NoTableIndex")]
    public class DataTableExtractor : ConnectorHost
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataTableExtractor"/> class.
        /// </summary>
        public DataTableExtractor()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataTableExtractor"/> class with the given name.
        /// </summary>
        /// <param name="name">The name of the new feature.</param>
        public DataTableExtractor(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Adds plugs to this feature.
        /// </summary>
        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            this.AddPlug<DataSet>("DataSet", SetDataSet);
            this.AddPlug<string>("GetTableByName", GetTableByName);
            this.AddPlug<int>("GetTableByIndex", GetTableByIndex);
        }

        /// <summary>
        /// Adds sockets to this feature.
        /// </summary>
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();

            this.AddSocket<int>("TableCount");
            this.AddSocket<DataTable>("Table");
            this.AddSocket<string>("NoTableName");
            this.AddSocket<int>("NoTableIndex");
        }

        /// <summary>
        /// The "TableCount" socket.
        /// </summary>
        protected ISocket TableCountSocket
        {
            get
            {
                if (m_tableCountSocket == null)
                {
                    m_tableCountSocket = GetSocketByName("TableCount");
                }
                return m_tableCountSocket;
            }
        }

        /// <summary>
        /// The "Table" socket.
        /// </summary>
        protected ISocket TableSocket
        {
            get
            {
                if (m_tableSocket == null)
                {
                    m_tableSocket = GetSocketByName("Table");
                }
                return m_tableSocket;
            }
        }

        /// <summary>
        /// The "NoTableName" socket.
        /// </summary>
        protected ISocket NoTableNameSocket
        {
            get
            {
                if (m_noTableNameSocket == null)
                {
                    m_noTableNameSocket = GetSocketByName("NoTableName");
                }
                return m_noTableNameSocket;
            }
        }

        /// <summary>
        /// The "NoTableIndex" socket.
        /// </summary>
        protected ISocket NoTableIndexSocket
        {
            get
            {
                if (m_noTableIndexSocket == null)
                {
                    m_noTableIndexSocket = GetSocketByName("NoTableIndex");
                }
                return m_noTableIndexSocket;
            }
        }

        /// <summary>
        /// The dataset a table will be extracted from.
        /// </summary>
        protected DataSet DataSet 
        {
            get
            {
                return m_dataSet;
            }
            private set
            {
                m_dataSet = value;
            }
        }

        /// <summary>
        /// The number of tables in the dataset.
        /// </summary>
        protected int TableCount
        {
            get
            {
                DataSet dataSet = DataSet;
                // Reports zero tables when no dataset has been set, so "TableCount" always gets a
                // number.
                return dataSet != null ? dataSet.Tables.Count : 0;
            }
        }

        [NonSerialized]
        private ISocket m_tableCountSocket;
        [NonSerialized]
        private ISocket m_tableSocket;
        [NonSerialized]
        private ISocket m_noTableNameSocket;
        [NonSerialized]
        private ISocket m_noTableIndexSocket;
        /// <summary>
        /// The dataset is runtime data only and is lost on serialization, after which lookups go to
        /// the "No table" sockets until a new set arrives.
        /// </summary>
        [NonSerialized]
        private DataSet m_dataSet;

        /// <summary>
        /// A default handler that reads the "DataSet" plug, updates the value of <see cref="DataSet"/> and triggers the "TableCount" socket.
        /// </summary>
        /// <param name="dataSet">The new dataset.</param>
        protected virtual void SetDataSet(DataSet dataSet)
        {
            DataSet = dataSet;
            // The count is pushed on every dataset change, including a null dataset, which sends
            // 0.
            TriggerSocket(TableCountSocket, TableCount);
        }

        /// <summary>
        /// Extracts a table from the dataset given the table's name.
        /// </summary>
        /// <param name="name">The name of the table.</param>
        protected virtual void GetTableByName(string name)
        {
            DataSet dataSet = DataSet;
            // DataTableCollection's string indexer returns null instead of throwing for an unknown
            // name, and matches case-insensitively only if no case-sensitive match exists.
            DataTable dataTable = dataSet == null ? null : dataSet.Tables[name];
            if (dataTable == null)
            {
                // The requested name is sent back so downstream features can report which table
                // was missing.
                TriggerSocket(NoTableNameSocket, name);
                return;
            }

            TriggerSocket(TableSocket, dataTable);
        }

        /// <summary>
        /// Extracts a table from the dataset given the table's index.
        /// </summary>
        /// <param name="index">The index of the table.</param>
        protected virtual void GetTableByIndex(int index)
        {
            DataSet dataSet = DataSet;
            // The range check avoids the IndexOutOfRangeException the indexer would throw; for
            // example with 3 tables only indexes 0 to 2 reach "Table".
            if ((dataSet == null) || (index < 0) || (index >= dataSet.Tables.Count))
            {
                TriggerSocket(NoTableIndexSocket, index);
                return;
            }

            DataTable dataTable = dataSet.Tables[index];
            TriggerSocket(TableSocket, dataTable);
        }
    }
}
