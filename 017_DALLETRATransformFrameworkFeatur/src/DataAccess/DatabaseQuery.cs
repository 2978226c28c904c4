namespace DALLETRA.TransformFramework.Features.DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using DALLETRA.Common.Attributes;
    using DALLETRA.DataAccess;
    using DALLETRA.DataAccess.Extensions;
    using DALLETRA.Resources;
    using DALLETRA.TransformFramework.Attributes;
    using DALLETRA.TransformFramework.Server;

    /// <summary>
    /// Represents a software component that has an execution phase which,
    /// asynchronously, requests data from a specified data source and passes the 
    /// data to the next component.
    /// </summary>
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_DatabaseQuery", DescriptionKey = "Description_DatabaseQuery")]
    [FeatureConnectorDescription("Result", typeof(TextResources), "FCD_DatabaseQuery_Result")]
    [FeatureCategory(typeof(TextResources), "Category_DataAccess")]
    public class DatabaseQuery : OperationInvoker
    {
        /// <summary>
        /// Stores the output socket.
        /// </summary>
        [NonSerialized]
        private ISocket m_resultSocket;

        /// <summary>
        /// Stores the provider wrapper.
        /// </summary>
        [NonSerialized]
        private DataSourceMediator m_dataSourceMediator;

        /// <summary>
        /// Stores the configuration provider.
        /// </summary>
        private IConfigurationProvider m_provider;

        /// <summary>
        /// Stores a dictionary containing, for each configuration provider used,
        /// the name of the last selected operation for the provider.
        /// </summary>
        [NonSerialized]
        private Dictionary<IConfigurationProvider, string> m_lastProviderOperations;


        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseQuery"/> class.
        /// </summary>
        public DatabaseQuery()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseQuery"/> class.
        /// </summary>
        /// <param name="name">The name of the instance.</param>
        public DatabaseQuery(string name)
            : base(name)
        { }

        /// <summary>
        /// Initialises the component's non-serialised state.
        /// </summary>
        protected override void InitialiseNonSerialisedState()
        {
            base.InitialiseNonSerialisedState();
            // The remembered selections live in memory only. This dictionary is rebuilt empty
            // whenever non-serialized state is initialised, so they do not survive serialization.
            m_lastProviderOperations = new Dictionary<IConfigurationProvider, string>();
        }

        /// <summary>
        /// Creates the default sockets.
        /// </summary>
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            AddSocket<DataSet>("Result");
        }

        /// <summary>
        /// Gets the output socket.
        /// </summary>
        protected ISocket ResultSocket
        {
            get
            {
                if (m_resultSocket == null)
                    m_resultSocket = GetSocketByName("Result");
                return m_resultSocket;
            }
        }

        /// <summary>
        /// Gets the name of the invoke plug.
        /// </summary>
        protected override string InvokePlugUserName
        {
            get
            {
                // This is the name shown for the invoke plug.
                return "Request";
            }
        }

        /// <summary>
        /// Gets the available operations for the method.
        /// </summary>
        /// <returns>
        /// An array of tuples that represent the available operations and their
        /// arguments.
        /// </returns>
        protected override Tuple<string, OperationInvoker.ArgInfo[]>[] GetLatestOperations()
        {
            // get the query instructions
            IConfigurationProvider provider = m_provider;
            IQueryInstructionInfo[] queryInstructions;
            bool failed;
            // There are three cases. With no provider, the operation list is empty and valid. With
            // an initialised provider, the provider is asked for its instructions. With an
            // uninitialised provider, null is returned so the caller waits. Null is returned
            // whenever failed is true.
            if(provider == null)
            {
                queryInstructions = new IQueryInstructionInfo[0];
                failed = false;
            }
            else if(provider.Initialised)
            {
                // The provider may also report failure through the out parameter. Otherwise each
                // instruction becomes a tuple of its name and its parameters' names and converted
                // types, in the provider's order.
                queryInstructions = provider.GetQueryInstructions(out failed);
            }
            else
            {
                queryInstructions = null;
                failed = true; // wait for initialisation
            }

            // check whether we need to wait for initialisation
            if(failed)
                return null;

            // get them as tuples
            Tuple<string, OperationInvoker.ArgInfo[]>[] tuples = queryInstructions
                .Select(i => new Tuple<string, OperationInvoker.ArgInfo[]>(i.Name, i.Parameters
                    .Select(p => new OperationInvoker.ArgInfo
                    {
                        Name = p.Name,
                        Type = p.Type.Convert()
                    })
                    .ToArray()))
                .ToArray();

            // return the operations
            return tuples;
        }

        /// <summary>
        /// Gets or sets the configuration provider.
        /// </summary>
        [DefaultValue(null)]
        [LocalizedDescription(typeof(TextResources), "LD_DatabaseQuery_ConfigurationProvider")]
        public IConfigurationProvider ConfigurationProvider
        {
            get
            {
                return m_provider;
            }
            set
            {
                // update value and remove the wrapper if the value has changed
                string lastSelectedOperationForTargetValue;
                // The lock keeps the provider and mediator swap consistent with GetMediator, which
                // builds the mediator under the same lock. The refresh below runs even when the
                // value did not change.
                lock(SyncLock)
                {
                    if(m_provider != value)
                    {
                        // remember last selected operation
                        if(m_provider != null)
                        {
                            // The current selection is saved under the outgoing provider.
                            // Switching back to that provider restores it.
                            m_lastProviderOperations[m_provider] = SelectedOperation;
                        }

                        m_provider = value;
                        // Clearing the mediator makes the next Invoke build one for the new
                        // provider.
                        m_dataSourceMediator = null;
                    }
                }

                // refresh
                Refresh(RefreshStrategy.Reset);

                // try to restore previous operation
                if (value != null && m_lastProviderOperations.TryGetValue(value, out lastSelectedOperationForTargetValue))
                {
                    // The selection is restored only after the refresh, so it applies to the
                    // refreshed operation list.
                    SelectedOperation = lastSelectedOperationForTargetValue;
                }
            }
        }

        /// <summary>
        /// Invokes the specified operation and passes the result to the output 
        /// socket.
        /// </summary>
        /// <param name="operationName">The name of the operation to call.</param>
        /// <param name="settings">The parameters and their values.</param>
        protected override void Invoke(string operationName, OperationInvoker.ParameterSetting[] settings)
        {
            // create the request and instruction
            DataRequest request = new DataRequest();
            // This is a single fill instruction whose result table is named "Result". Argument
            // values are passed positionally in settings order, and parameter names are not sent.
            IDataInstruction instruction = DataInstruction.CreateFillInstruction(
                operationName,
                new[] { "Result" },
                settings
                .Select(s => s.Value)
                .ToArray());
            request.Add(instruction);

            // invoke the request
            DataSourceMediator mediator = GetMediator();
            if (mediator == null)
            {
                // A null mediator means no configuration provider is set.
                Throw(TextResources.ErrMsg_NoConfigProvider, true);
            }

            IDataRequestResult result = mediator.Execute(request);

            // obtain the failure
            if(result.Statuses.Length == 0)
            {
                // then fill the dataset
                DataSet resultWrapper = result.DataSet;
                // An empty status list is the only success case.
                TriggerSocket(ResultSocket, resultWrapper);
            }
            else
            {
                // Only the first status is reported.
                Throw(string.Format(TextResources.ErrMsg_FailedToAcquireData, result.Statuses[0].Status), true);
            }
        }


        /// <summary>
        /// Gets the fill wrapper by creating a new instance, if required.
        /// </summary>
        /// <returns>A <see cref="DataSourceMediator"/>.</returns>
        private DataSourceMediator GetMediator()
        {
            // The mediator is created lazily under the same lock as the provider setter. It is
            // built only when a provider is set.
            lock(SyncLock)
            {
                if(m_dataSourceMediator == null)
                {
                    IConfigurationProvider target = ConfigurationProvider;
                    if(target != null)
                        m_dataSourceMediator = new DataSourceMediator(target);
                }
            }

            return m_dataSourceMediator;
        }
    }
}
