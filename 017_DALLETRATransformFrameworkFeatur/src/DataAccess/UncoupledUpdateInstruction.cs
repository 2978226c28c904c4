/*
 * Builds an update instruction from three independent parameter sets, one each for insert, update
 * and delete. Each set can arrive through its own plug, which snapshots the incoming sequence into
 * an array, or be edited through an ItemCollection property that converts between the array and a
 * cached collection. GetInstruction combines InstructionName with the three arrays as they stand,
 * and Reset clears them.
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
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.DataAccess {
    /// <summary>
    /// Provides information for the invocation of a set of insert, update and delete operations.
    /// </summary>
    [Serializable]
    [FeatureConnectorDescription("DeleteParamValues", typeof(TextResources), "FCD_UncoupledUpdateInstruction_DeleteParamValues")]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_UncoupledUpdateInstruction", DescriptionKey = "Description_UncoupledUpdateInstruction")]
    [FeatureConnectorDescription("InsertParamValues", typeof(TextResources), "FCD_UncoupledUpdateInstruction_InsertParamValues")]
    [FeatureConnectorDescription("UpdateParamValues", typeof(TextResources), "FCD_UncoupledUpdateInstruction_UpdateParamValues")]
    public class UncoupledUpdateInstruction : DataInstructionBase {
        /// <summary>
        /// The arrays are serialised with the feature; each NonSerialized ItemCollection beside
        /// them is passed by ref to the ItemCollection helpers that manage it.
        /// </summary>
        private object[] m_insertParamValues;
        [NonSerialized]
        private ItemCollection m_insertParamValuesItemCollection;
        private object[] m_updateParamValues;
        [NonSerialized]
        private ItemCollection m_updateParamValuesItemCollection;
        private object[] m_deleteParamValues;
        [NonSerialized]
        private ItemCollection m_deleteParamValuesItemCollection;

        /// <summary>
        /// Initialises new instance.
        /// </summary>
        public UncoupledUpdateInstruction() {
        }

        /// <summary>
        /// Initialises new instance with given name.
        /// </summary>
        /// <param name="name">the name for the new instance, or <c>null</c> to assign the default name</param>
        public UncoupledUpdateInstruction(string name)
            : base(name) {
        }

        protected override void AddDefaultPlugs() {
            base.AddDefaultPlugs();
            // All three plugs accept any sequence of objects, and each one replaces only its own
            // parameter set.
            AddPlug<IEnumerable<Object>>("InsertParamValues", SetInsertParamValues);
            AddPlug<IEnumerable<Object>>("UpdateParamValues", SetUpdateParamValues);
            AddPlug<IEnumerable<Object>>("DeleteParamValues", SetDeleteParamValues);
        }

        protected virtual void SetInsertParamValues(IEnumerable<object> paramValues) {
            // ToArray snapshots the sequence, so later changes to the source collection do not
            // reach the instruction; a null sequence makes ToArray throw.
            m_insertParamValues = paramValues.ToArray();
        }

        [LocalizedCategory(typeof(TextResources), "Category_Inputs")]
        [LocalizedDescription(typeof(TextResources), "LD_UncoupledUpdateInstruction_InsertParameterValues")]
        public ItemCollection InsertParameterValues {
            get {
                // The helper gets the cached collection by reference together with the current
                // array and returns the collection to expose.
                return ItemCollection.GetParamValuesItemCollection<object>(ref m_insertParamValuesItemCollection, m_insertParamValues);
            }
            set {
                // The helper's return value becomes the new array, which keeps what GetInstruction
                // uses in step with what was edited.
                m_insertParamValues = ItemCollection.SetParamValues<object>(ref m_insertParamValuesItemCollection, value);
            }
        }

        protected virtual void SetUpdateParamValues(IEnumerable<object> paramValues) {
            m_updateParamValues = paramValues.ToArray();
        }

        [LocalizedDescription(typeof(TextResources), "LD_UncoupledUpdateInstruction_UpdateParameterValues")]
        [LocalizedCategory(typeof(TextResources), "Category_Inputs")]
        public ItemCollection UpdateParameterValues {
            get {
                return ItemCollection.GetParamValuesItemCollection<object>(ref m_updateParamValuesItemCollection, m_updateParamValues);
            }
            set {
                m_updateParamValues = ItemCollection.SetParamValues<object>(ref m_updateParamValuesItemCollection, value);
            }
        }

        protected virtual void SetDeleteParamValues(IEnumerable<object> paramValues) {
            m_deleteParamValues = paramValues.ToArray();
        }

        [LocalizedCategory(typeof(TextResources), "Category_Inputs")]
        [LocalizedDescription(typeof(TextResources), "LD_UncoupledUpdateInstruction_DeleteParameterValues")]
        public ItemCollection DeleteParameterValues {
            get {
                return ItemCollection.GetParamValuesItemCollection<object>(ref m_deleteParamValuesItemCollection, m_deleteParamValues);
            }
            set {
                m_deleteParamValues = ItemCollection.SetParamValues<object>(ref m_deleteParamValuesItemCollection, value);
            }
        }

        /// <summary>
        /// Any set never supplied, or cleared by Reset, is passed as null to
        /// CreateUpdateInstruction.
        /// </summary>
        protected override IDataInstruction GetInstruction() {
            return DataInstruction.CreateUpdateInstruction(InstructionName, m_insertParamValues, m_updateParamValues, m_deleteParamValues);
        }

        /// <summary>
        /// After Reset, GetInstruction passes null for all three sets until new values arrive
        /// through the plugs or the properties.
        /// </summary>
        public override void Reset() {
            base.Reset();
            m_insertParamValues = null;
            m_updateParamValues = null;
            m_deleteParamValues = null;
        }
    }
}
