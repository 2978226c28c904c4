using System;
using System.Data;

using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.DataAccess
{
	/// <summary>
	/// Represents a feature that returns the values in a row.
	/// </summary>
	[FeatureCategory(typeof(TextResources), "Category_DataAccess")]
	[Serializable]
	[FeatureConnectorDescription("Row", typeof(TextResources), "FCD_RowColValue_Row")]
	[FeatureConnectorDescription("Index", typeof(TextResources), "FCD_RowColValue_Index")]
	public abstract class RowColValue : ConnectorHost
	{
		#region AddDefaultPlugs()

		/// <summary>
		/// Adds the default plugs for this component.
		/// </summary>
		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			// Row and Index arrive on separate plugs and are only stored. Reading the value is
			// left to the subclasses.
			AddPlug<DataRow>("Row", SetRow);
			AddPlug<int>("Index", SetIndex);
		}

		#endregion

		#region Index

		/// <summary>
		/// Gets or sets the index of the accessor.
		/// </summary>
		[LocalizedDescription(typeof(TextResources), "LD_RowColValue_Index")]
		public int Index
		{
			// The index is not range-checked here, so a bad index only fails when the row is read.
			get { return m_index; }
			set { m_index = value; }
		}

		#endregion

		#region Row

		/// <summary>
		/// Gets or sets the row on which this component should operate.
		/// </summary>
		protected DataRow Row
		{
			get { return m_row; }
			private set { m_row = value; }
		}

		#endregion

		#region SetRow() 

		/// <summary>
		/// Sets the row.
		/// </summary>
		/// <param name="row">The row.</param>
		protected virtual void SetRow(DataRow row)
		{
			Row = row;
		}

		#endregion

		#region SetIndex()

		/// <summary>
		/// Sets the column index of the value to access.
		/// </summary>
		/// <param name="index">The index of the value to access.</param>
		protected virtual void SetIndex(int index)
		{
			Index = index;
		}

		#endregion

		#region RowColValue() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		protected RowColValue() { }

		#endregion

		#region RowColValue() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		/// <param name="name">Optional; the name of the feature.</param>
		/// <exception cref="DALLETRA.TransformFramework.Server.Validators.NonEmptyStringException">name is not <c>null</c> and is an empty string or only contains whitespace.</exception>
		protected RowColValue(string name) : base(name) { }

		#endregion

		#region Data members

		private int m_index;
		/// <summary>
		/// The row is not serialized, so after deserialization Row is null until "Row" receives a
		/// row again.
		/// </summary>
		[NonSerialized]
		private DataRow m_row;
		#endregion
	}
}
