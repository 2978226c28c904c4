namespace DALLETRA.TransformFramework.Features.DataAccess
{
    using System;

    using DALLETRA.TransformFramework.Attributes;
    using DALLETRA.Events;
    using DALLETRA.Resources;
    using DALLETRA.TransformFramework.Server;
    using System.Data;

    /// <summary>
    /// Represents a component that when triggered will take a DataRow instance,
    /// obtain the value of the column at the specified index and emit the value.
    /// </summary>
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_GetRowColValue", DescriptionKey = "Description_GetRowColValue")]
    [FeatureConnectorDescription("Value", typeof(TextResources), "FCD_GetRowColValue_Value")]
    [FeatureConnectorDescription("Get", typeof(TextResources), "FCD_GetRowColValue_Get")]
    public class GetRowColValue : RowColValue
    {
        /// <summary>
        /// Stores the value socket.
        /// </summary>
        [NonSerialized]
        private ISocket m_valueSocket;

        /// <summary>
        /// Initializes a new instance of the <see cref="GetRowColValue"/> class.
        /// </summary>
        public GetRowColValue()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetRowColValue"/> class.
        /// </summary>
        /// <param name="name">The name of the instance.</param>
        public GetRowColValue(string name)
            : base(name)
        { }

        /// <summary>
        /// Creates plugs that the component supports by default.
        /// </summary>
        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            // "Get" takes no data. The row and index come from the inherited Row and Index
            // members.
            AddPlug("Get", GetValue);
        }

        /// <summary>
        /// Creates the default sockets.
        /// </summary>
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            // The socket is typed object because the column type varies from row to row.
            AddSocket<object>("Value");
        }

        /// <summary>
        /// Gets the value socket.
        /// </summary>
        protected ISocket ValueSocket
        {
            get
            {
                // The socket is cached after the first lookup. The field is not serialized, so the
                // lookup runs again after deserialization.
                if(m_valueSocket == null)
                    m_valueSocket = GetSocketByName("Value");
                return m_valueSocket;
            }
        }

        /// <summary>
        /// Gets the value from the data row.
        /// </summary>
        protected virtual void GetValue()
        {
            DataRow row = Row;
            // A missing row is reported through Throw before the indexer is used.
            if(row == null)
            {
                Throw(TextResources.ErrMsg_DataRowNotSet, true);
            }

            object value = GetValue(row, Index);
            TriggerSocket(ValueSocket, value);
        }

        /// <summary>
        /// Gets the value of the column at the specified index.
        /// </summary>
        /// <param name="row">The row to use.</param>
        /// <param name="index">The index value.</param>
        /// <returns>The value of the column.</returns>
        private object GetValue(DataRow row, int index)
        {
            object value;
            try
            {
                // The int indexer accepts 0 to Columns.Count - 1 and throws outside that range.
                // Any exception here is reported as an invalid index. An empty cell yields
                // DBNull.Value, not null.
                value = row[index];
            }
            catch
            {
                // The assignment satisfies definite assignment on this path.
                value = null;
                Throw(string.Format(TextResources.ErrMsg_InvalidIndex, index), true);
            }

            return value;
        }
    }
}
