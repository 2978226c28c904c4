/*
 * Walks the rows of a DataTable. The Set plug takes a table and replaces the row enumerator, and
 * GetNext, the Iterator base's hook, hands out one row per call. The enumerator is read, replaced
 * and rewound only under SyncLock, so Set, Reset and GetNext do not interleave.
 */
using System;
using System.Data;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Features.Collections;

namespace DALLETRA.TransformFramework.Features.DataAccess
{
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true,
        TemplateNameKey = "Template_DataRowCollection",
        DescriptionKey = "Description_DataRowCollection")]
    [FeatureCategory(typeof(TextResources), "Category_DataAccess")]
    [FeatureConnectorDescription("Set", typeof(TextResources), "FCD_DataRowCollection_Set")]
    public class DataRowCollection : Iterator<DataRow>
    {
        #region Fields

        private System.Collections.IEnumerator m_enumerator;

        #endregion

        public DataRowCollection()
        {
        }

        public DataRowCollection(string name) : base(name)
        {
        }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            AddPlug<DataTable>("Set", Set);
        }


        /// <summary>
        /// Returns false when no table has been set or the rows are used up. With a three-row
        /// table, the first three calls yield the rows in order and the fourth returns false with
        /// data null.
        /// </summary>
        protected override bool GetNext(out DataRow data)
        {
            bool canContinue = false;
            data = null;

            lock (SyncLock)
            {
                if (null != m_enumerator)
                {
                    canContinue = m_enumerator.MoveNext();
                    if (canContinue)
                        data = m_enumerator.Current as DataRow;
                }
            }

            return canContinue;
        }


        /// <summary>
        /// A null table clears the enumerator, so later GetNext calls return false. Reset runs
        /// afterwards so the base iteration state starts over with the new table.
        /// </summary>
        public virtual void Set(DataTable dataTable)
        {
            lock (SyncLock)
                m_enumerator = null == dataTable ? null : dataTable.Rows.GetEnumerator();

            Reset();
        }

        public override void Reset()
        {
            // Rewinds the current enumerator to before the first row, so the next GetNext starts
            // again at the first row.
            base.Reset();
            lock (SyncLock)
            {
                if (null != m_enumerator)
                    m_enumerator.Reset();
            }
        }
    }
}
