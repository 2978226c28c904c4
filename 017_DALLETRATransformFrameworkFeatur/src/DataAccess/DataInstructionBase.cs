/*
 * Base for blocks that build a data instruction on demand. A subclass supplies GetInstruction, and
 * a signal on the Create plug calls it and sends the result out on the Instruction socket. A
 * string on the Name plug is stored in InstructionName, and Reset clears it back to null. Failures
 * while building are reported through Throw with the incorrect-parameters message instead of
 * leaving the plug as exceptions.
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.DataAccess;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.DataAccess
{
    [Serializable]
    [FeatureConnectorDescription("Create", typeof(TextResources), "FCD_DataInstructionBase_Create")]
    [FeatureCategory(typeof(TextResources), "Category_DataAccess")]
    [FeatureConnectorDescription("Instruction", typeof(TextResources), "FCD_DataInstructionBase_Instruction")]
    [FeatureConnectorDescription("Name", typeof(TextResources), "FCD_DataInstructionBase_Name")]
    public abstract class DataInstructionBase : Transform
    {
        #region Fields

        /// <summary>
        /// Caches the Instruction socket. The field is not serialized, so the socket is looked up
        /// again by name after deserialization.
        /// </summary>
        [NonSerialized]
        private ISocket m_instructionSocket;

        private string m_instructionName;

        #endregion

        /// <summary>
        /// Called on each Create signal. Any exception it throws is caught by CreateInstruction,
        /// and a null result means nothing is sent.
        /// </summary>
        protected abstract IDataInstruction GetInstruction();


        protected DataInstructionBase()
        {
        }

        protected DataInstructionBase(string name) : base(name)
        {
        }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            AddPlug("Create", CreateInstruction);
            AddPlug<string>("Name", SetName);
        }

        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();

            AddSocket<IDataInstruction>("Instruction");
        }

        #region Properties

        protected ISocket InstructionSocket
        {
            get
            {
                if (null == m_instructionSocket)
                    m_instructionSocket = GetSocketByName("Instruction");

                return m_instructionSocket;
            }
        }


        [LocalizedCategory(typeof (TextResources), "Category_Inputs")]
        [LocalizedDescription(typeof (TextResources), "LD_DataInstructionBase_InstructionName")]
        public string InstructionName {
            get { return m_instructionName; }
            set { m_instructionName = value; }
        }

        #endregion


        protected virtual void SetName(string name)
        {
            InstructionName = name;
        }

        /// <summary>
        /// The catch takes every exception type, so any failure in a subclass ends up as the same
        /// incorrect-parameters report. The socket only fires when a non-null instruction was
        /// obtained.
        /// </summary>
        protected virtual void CreateInstruction()
        {
            IDataInstruction instruction;
            try
            {
                instruction = GetInstruction();
            }
            catch
            {
                instruction = null;
                Throw(TextResources.ErrMsg_IncorrectParameters, true);
            }
            if (null != instruction)
                TriggerSocket(InstructionSocket, instruction);
        }

        /// <summary>
        /// Clears the stored name after the base reset, so a reused block starts with no
        /// instruction name.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            InstructionName = null;
        }
    }
}
