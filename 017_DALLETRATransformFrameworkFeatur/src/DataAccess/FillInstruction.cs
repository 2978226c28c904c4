/*
 * Feeds a data instruction with the table names and parameter values it needs. These values can
 * arrive from the "TableNames" and "ParamValues" plugs or from the two ItemCollection properties.
 * Both routes write the same two arrays, so whichever wrote last wins. GetInstruction reads those
 * arrays to build the fill instruction, and Reset clears them back to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DALLETRA.Common.Attributes;
using DALLETRA.DataAccess;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Features.Collections;

namespace DALLETRA.TransformFramework.Features.DataAccess
{
    [FeatureAttribute(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_FillInstruction", DescriptionKey = "Description_FillInstruction")]
    [FeatureConnectorDescription("TableNames", typeof(TextResources), "FCD_FillInstruction_TableNames")]
    [FeatureConnectorDescription("ParamValues", typeof(TextResources), "FCD_FillInstruction_ParamValues")]
    [Serializable]
    public class FillInstruction
        : DataInstructionBase
    {
        /// <summary>
        /// The inputs are kept as plain arrays so they serialize with the feature. The
        /// ItemCollection fields below are non-serialized and are handed back to the helper
        /// together with these arrays.
        /// </summary>
        private string[] m_tableNames;
        private object[] m_paramValues;

        [NonSerialized]
        private ItemCollection m_tableNamesItemCollection;
        [NonSerialized]
        private ItemCollection m_paramValuesItemCollection;

        public FillInstruction()
        { }

        public FillInstruction(String name)
            : base(name)
        { }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            // Both plugs copy their sequence with ToArray. A later change to the caller's
            // collection therefore does not reach this instruction, and a null sequence makes
            // ToArray throw ArgumentNullException.
            AddPlug<IEnumerable<string>>("TableNames", SetTableNames);
            AddPlug<IEnumerable<object>>("ParamValues", SetParamValues);
        }

        protected virtual void SetTableNames(IEnumerable<string> tableNames)
        {
            m_tableNames = tableNames.ToArray();
        }

        [LocalizedDescription(typeof(TextResources), "LD_FillInstruction_TableNames")]
        [LocalizedCategory(typeof(TextResources), "Category_Inputs")]
        public ItemCollection TableNames
        {
            // The cached collection field is passed by ref so the helper can fill or reuse it. The
            // setter stores the array the helper returns, and that array is what GetInstruction
            // later sees.
            get { return ItemCollection.GetParamValuesItemCollection(ref m_tableNamesItemCollection, m_tableNames); }
            set { m_tableNames = ItemCollection.SetParamValues<string>(ref m_tableNamesItemCollection, value); }
        }

        protected virtual void SetParamValues(IEnumerable<object> paramValues)
        {
            m_paramValues = paramValues.ToArray();
        }

        [LocalizedDescription(typeof(TextResources), "LD_FillInstruction_ParameterValues")]
        [LocalizedCategory(typeof(TextResources), "Category_Inputs")]
        public ItemCollection ParameterValues
        {
            get { return ItemCollection.GetParamValuesItemCollection(ref m_paramValuesItemCollection, m_paramValues); }
            set
            {
                m_paramValues = ItemCollection.SetParamValues<object>(ref m_paramValuesItemCollection, value);
            }
        }

        protected override IDataInstruction GetInstruction()
        {
            // Arrays are passed on as they are, so they can be null right after construction or
            // Reset, before any input arrived.
            return DataInstruction.CreateFillInstruction(InstructionName, m_tableNames, m_paramValues);
        }

        public override void Reset()
        {
            base.Reset();

            m_tableNames = null;
            m_paramValues = null;
        }
    }
}
