/*
 * Adapts OpenCollectionLoop to DataTable by turning a table into the array of its rows.
 */
using System;
using System.Linq;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Resources;
using System.Data;

namespace DALLETRA.TransformFramework.Features.Iterators
{
    /// <summary>
    /// % 
    /// Description_DataTableLoop
    /// %
    /// </summary>
    [Feature(ResourceType = typeof(TextResources),
        UserFacing = true,
        TemplateNameKey = "Template_DataTableLoop",
        DescriptionKey = "Description_DataTableLoop")]

    [Serializable()]
    public class DataTableLoop : OpenCollectionLoop<DataTable, DataRow>
    {
        public DataTableLoop()
            : base()
        {
        }

        public DataTableLoop(string name)
            : base(name)
        {
        }

        protected override DataRow[] GetItems(DataTable collection)
        {
            // Rows is a non-generic collection, so Cast<DataRow> types it before ToArray copies
            // the rows in table order. An empty table gives an empty array.
            return collection.Rows.Cast<DataRow>().ToArray();
        }

    }
}
