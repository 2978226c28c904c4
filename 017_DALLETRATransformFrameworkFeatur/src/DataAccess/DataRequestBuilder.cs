/*
 * Collects a data request in steps: the DataSet plug sets its data set, each AddInstruction input
 * appends an instruction, and the Create signal emits the request on Output and starts a new one.
 * The pending request is the only shared state; it is created on demand by GetCurrentRequest, and
 * every read or change happens under SyncLock. The transaction requirement is applied only at
 * Create time, so changing the property affects the next emitted request.
 */
using System;
using System.ComponentModel;
using System.Data;

using DALLETRA.Common.Attributes;
using DALLETRA.DataAccess;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Features.DataManipulation;

namespace DALLETRA.TransformFramework.Features.DataAccess
{
	[Serializable]
	[Feature(ResourceType = typeof(Resources.TextResources),
		UserFacing = true,
		TemplateNameKey = "Template_DataRequestBuilder",
		DescriptionKey = "Description_DataRequestBuilder")]
	[FeatureConnectorDescription("DataSet", typeof(Resources.TextResources), "FCD_DataRequestBuilder_DataSet")]
	[FeatureConnectorDescription("AddInstruction", typeof(Resources.TextResources), "FCD_DataRequestBuilder_AddInstruction")]
	[FeatureConnectorDescription("Create", typeof(Resources.TextResources), "FCD_DataRequestBuilder_Create")]
	[FeatureConnectorDescription("Output", typeof(Resources.TextResources), "FCD_DataRequestBuilder_Output")]
	[FeatureCategory(typeof(Resources.TextResources), "Category_DataAccess")]

	public class DataRequestBuilder : ConnectorHost
	{
		[NonSerialized]
		private ISocket m_outputSocket;

		/// <summary>
		/// This field is serialized and keeps its setting; the pending request below is not
		/// serialized, so it is lost on deserialization.
		/// </summary>
		private TransactionLevel m_transactionLevel;

		[NonSerialized]
		private DataRequest m_dataRequest;

		public DataRequestBuilder()
		{
		}

		public DataRequestBuilder(string name)
			: base(name)
		{
		}

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			this.AddPlug<DataSet>("DataSet", this.SetDataSet);
			this.AddPlug<IDataInstruction>("AddInstruction", this.AddInstruction);
			this.AddPlug("Create", this.OutputRequest);
		}

		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			this.AddSocket<IDataRequest>("Output");
		}

		protected ISocket OutputSocket
		{
			get
			{
				if (m_outputSocket == null)
				{
					m_outputSocket = this.GetSocketByName("Output");
				}

				return m_outputSocket;
			}
		}

		protected virtual void SetDataSet(DataSet dataSet)
		{
			lock (this.SyncLock)
			{
				var dataRequest = this.GetCurrentRequest();
				dataRequest.DataSet = dataSet;
			}
		}

		protected virtual void AddInstruction(IDataInstruction instruction)
		{
			// A null instruction is ignored and does not create a pending request.
			if (instruction != null)
			{
				lock (this.SyncLock)
				{
					var dataRequest = this.GetCurrentRequest();
					dataRequest.Add(instruction);
				}
			}
		}

		protected virtual void OutputRequest()
		{
			DataRequest output;

			// Taking the request and clearing the field under one lock means anything added after
			// this point goes into the next request, never into the one being emitted.
			lock (this.SyncLock)
			{
				output = this.GetCurrentRequest();
				output.TransactionRequirement = this.TransactionRequirement;
				// A data set given before this Create is not carried over; the next request starts
				// empty.
				m_dataRequest = null;
			}

			// The socket is triggered outside the lock, so downstream handlers never run while
			// SyncLock is held; Create with no earlier inputs still emits a new, empty request.
			this.TriggerSocket<IDataRequest>(this.OutputSocket, output);
		}

		[LocalizedDescription(typeof(Resources.TextResources), "LD_DataRequestBuilder_TransactionRequirement")]
		[DefaultValue(TransactionLevel.None)]
		public TransactionLevel TransactionRequirement
		{
			get { return m_transactionLevel; }
			set { m_transactionLevel = value; }
		}

		private DataRequest GetCurrentRequest()
		{
			DataRequest output;

			// The callers above already hold SyncLock; the C# lock statement is re-entrant on the
			// same thread, so locking again here does not block.
			lock (this.SyncLock)
			{
				if (m_dataRequest == null)
					m_dataRequest = new DataRequest();

				output = m_dataRequest;
			}

			return output;
		}
	}
}
