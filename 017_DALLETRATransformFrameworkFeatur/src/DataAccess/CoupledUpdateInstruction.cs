/*
 * Builds an update data instruction for one table. The table name arrives on the TableName plug or
 * through the property, and the base class asks GetInstruction for the instruction. Reset clears
 * the name along with the base state.
 */
using System;

using DALLETRA.Common.Attributes;
using DALLETRA.DataAccess;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Features.DataAccess;

namespace DALLETRA.TransformFramework.Features.DataAccess
{
	[Serializable]
	[Feature(ResourceType = typeof(Resources.TextResources),
		UserFacing = true,
		TemplateNameKey = "Template_CoupledUpdateInstruction",
		DescriptionKey = "Description_CoupledUpdateInstruction")]
	[FeatureConnectorDescription("TableName", typeof(Resources.TextResources), "FCD_CoupledUpdateInstruction_TableName")]
	public class CoupledUpdateInstruction : DataInstructionBase
	{
		private string m_tableName;

		public CoupledUpdateInstruction()
		{
		}

		public CoupledUpdateInstruction(string name)
			: base(name)
		{
		}

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			// The plug only stores the value; it builds nothing, so the table name must arrive
			// before the base class calls GetInstruction.
			this.AddPlug<string>("TableName", this.SetTableName);
		}

		protected virtual void SetTableName(string tableName)
		{
			this.TableName = tableName;
		}

		[LocalizedCategory(typeof(Resources.TextResources), "Category_Inputs")]
		[LocalizedDescription(typeof(Resources.TextResources), "LD_CoupledUpdateInstruction_TableName")]
		public string TableName
		{
			get { return m_tableName; }
			set { m_tableName = value; }
		}

		protected override IDataInstruction GetInstruction()
		{
			// Pairs the base class's InstructionName with whatever TableName holds at call time,
			// which is null if nothing was set or Reset has run.
			return DataInstruction.CreateUpdateInstruction(this.InstructionName, this.TableName);
		}

		public override void Reset()
		{
			base.Reset();
			// Base state is reset first, then the table name, so a reused feature needs a new
			// TableName input.
			this.TableName = null;
		}
	}
}
