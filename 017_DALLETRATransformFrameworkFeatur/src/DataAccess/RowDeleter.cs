namespace DALLETRA.TransformFramework.Features.DataAccess
{
    using System;
    using System.Data;
    using Attributes;
    using Common.Attributes;
    using Resources;

    /// <summary>
    /// Deletes a row from a data table.
    /// </summary>
    [Serializable]
    [Feature(
        ResourceType = typeof(TextResources),
        UserFacing = true,
        TemplateNameKey = "Template_RowDeleter",
        DescriptionKey = "Description_RowDeleter"
        )]
    [FeatureCategory(typeof(TextResources), "Category_DataAccess")]
    [FeatureConnectorDescription("Delete", typeof(TextResources),
        "FCD_RowDeleter_Delete")]
    public class RowDeleter : ConnectorHost
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RowDeleter"/> class.
        /// </summary>
        public RowDeleter()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RowDeleter"/> class with the given name.
        /// </summary>
        /// <param name="name">The name of the new feature.</param>
        public RowDeleter(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Adds plugs to this feature.
        /// </summary>
        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            this.AddPlug<DataRow>("Delete", DeleteRow);
        }
        
        /// <summary>
        /// Deletes a row from a data table.
        /// </summary>
        /// <param name="row">The row to delete.</param>
        protected virtual void DeleteRow(DataRow row)
        {
            // A null row is ignored so an empty signal does not stop the flow.
            if (row != null)
            {
                // Delete only marks a row as deleted if it was already in the table; an added row
                // that was never accepted is removed at once, and neither change reaches a data
                // source until changes are accepted or saved.
                row.Delete();
            }
        }
    }
}
