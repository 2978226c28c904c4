using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.ServiceProcess;
using System.Transactions;
using Microsoft.Practices.EnterpriseLibrary.Data;
using DALLETRA.Common;
using DALLETRA.Extensions;

namespace DALLETRA.DataAccess
{
    /// <summary>
    /// Mediator to data sources; fundamental data mediation
    /// </summary>
    /// <remarks>
    /// Instances are serializable, though any construction state
    /// (e.g. database connections and file paths) is
    /// forgotten across serialization boundaries
    /// </remarks>
    [Serializable]
    public class DataSourceMediator
    {
        #region constructors

        /// <summary>Initialise a new instance</summary>
        /// <param name="provider">the data source configuration
        /// provider, against which we must mediate</param>
        public DataSourceMediator(IConfigurationProvider provider)
        {
            ArgumentValidator.CheckForNullReference(provider, "provider");

            m_provider = provider;
            // The caches must exist before any instruction runs, since GetDatabase,
            // GetFileDataAdapter and SupportsBatchUpdates index them without null checks.
            InitialiseNonSerialisedState();
        }

        #region serialization support

        /// <summary>
        /// Runs after deserialization because the caches are [NonSerialized] and arrive null;
        /// without this every lookup in a deserialized instance would throw NullReferenceException.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void InitialiseNonSerialisedState(
            System.Runtime.Serialization.StreamingContext context)
        {
            // re-instantiate the references we are losing
            // at the serialization boundary
            InitialiseNonSerialisedState();
        }

        private void InitialiseNonSerialisedState()
        {
            // Keyed by Database instance; a missing key means batch support is not yet known, true
            // or false means a previous UpdateDataSet already settled it.
            m_batchUpdatingDatabases = new System.Collections.Generic.Dictionary<Database, bool>();
            // Keyed by connection string only, so two instructions with the same connection string
            // but different provider type names share whichever Database was created first.
            m_databases = new System.Collections.Generic.Dictionary<string, Database>();
            // Keyed by the type name and file path pair, so the same adapter type against two
            // files gives two adapters, and one file is reused across instructions.
            m_fileDataAdapters = new System.Collections.Generic.Dictionary<StringPair, FileDataAdapter>();
            // A null factory is cached as well, so a type name that failed to resolve is not
            // retried for the life of this instance.
            m_providerFactories = new System.Collections.Generic.Dictionary<string, DbProviderFactory>();
        }

        [NonSerialized]
        private System.Collections.Generic.Dictionary<Database, bool> m_batchUpdatingDatabases;

        [NonSerialized]
        private System.Collections.Generic.Dictionary<string, Database> m_databases;

        [NonSerialized]
        private System.Collections.Generic.Dictionary<StringPair, FileDataAdapter> m_fileDataAdapters;

        [NonSerialized]
        private System.Collections.Generic.Dictionary<string, DbProviderFactory> m_providerFactories;

        #endregion

        #endregion

        #region properties

        /// <summary>
        /// Gets the data source configuration
        /// provider against which we mediate
        /// </summary>
        public IConfigurationProvider Provider
        {
            get { return m_provider; }
        }

        #endregion
        #region methods

        // All methods here should be non-static so that the
        // 'Provider' property can be switched for testing purposes

        /// <summary>Execute an instance request against an
        /// underlying data source
        /// </summary>
        /// <param name="request">the request to execute</param>
        /// <returns>the request result, with populated dataset
        /// which may reside with <paramref name="request"/>
        /// </returns>
        /// <exception cref="ArgumentNullReferenceException">
        /// if <paramref name="request"/> is null
        /// </exception>
        public IDataRequestResult Execute(IDataRequest request)
        {
            ArgumentValidator.CheckForNullReference(request, "request");

            // instantiate an empty result which will be
            // populated during the execution process
            // Acquire the request's DataSet, or create a new one if it is null.
            // But only create a new one if at least one of the instructions is not an Update.
            DataRequestResult result = new DataRequestResult
            {
                DataSet = request.DataSet ?? CreateResultsDataSetIfNecessary(request)
            };
            // Any other level goes through DTC; a failed start is then handled in
            // ExecuteAsTransaction according to the level.
            if (request.TransactionRequirement == TransactionLevel.None)
            {
                // execute the request instructions in line but under no transactional control
                Execute(request, result, false);
            }
            else
            {
                // attempt to execute the request instructions as a distributed transaction
                ExecuteAsTransaction(request, result);
            }

            return result;
        }

        private static DataSet CreateResultsDataSetIfNecessary(IDataRequest request)
        {
            return
                // The following means we don't create a DataSet if the insructions are all Updates.
                // (Should consumers attempt to do Updates on a non-existent DataSet, they will
                // receive an InstructionStatus.TableNameWithNoDataSet status message.)
                request.Instructions.All(i => i.Action == DataAction.Update) ?
                    null    // delegate instantiation of a new DataSet to Database.xxxDataset() methods
                  : new DataSet();  // create a new DataSet
        }

        /// <summary>Attempt to execute the instructions for a request in a distributed
        /// transaction; when DTC is not available, perform in-line without a transcation
        /// wrapper</summary>
        /// <param name="request">the request to execute</param>
        /// <param name="result">the result to populate</param>
        private void ExecuteAsTransaction(IDataRequest request, DataRequestResult result)
        {
            // ensure DTC is running, and attempt to start it is not
            if (StartDtcServiceIfNecessary())
            {
                // all seems well, so acquire a new ambient transaction
                using (TransactionScope tx = new TransactionScope(TransactionScopeOption.RequiresNew))
                {
                    // execute the request instructions in line and with
                    // per data source transactional control where appropriate
                    Execute(request, result, false);

                    // when all instructions completed
                    // successfully, complete the transaction
                    if (result.Completed)
                    {
                        // Without Complete, disposing the scope rolls back every database change
                        // made under it.
                        tx.Complete();
                    }
                }
            }
            else // failure to run the DTC service
            {
                // if the request doesn't require a transaction, fall through to
                // the 'execute in line' behaviour which does rudimentary per-source control
                if (request.TransactionRequirement == TransactionLevel.DistributedOrIndividual)
                {
                    // Falls back to one transaction per data source, so databases commit or roll
                    // back independently of each other.
                    Execute(request, result, true);
                }
                else // propogate a failure for every instruction
                {
                    // Nothing is executed, and every instruction is reported so that Completed is
                    // false.
                    foreach (IDataInstruction i in request.Instructions)
                    {
                        AddDataInstructionStatus(result, i, InstructionStatus.DistributedTransactionUnavailable);
                    }
                }
            }
        }

        /// <summary>
        /// Execute the instructions in line, and optionally with
        /// per-data source transaction control where appropriate
        /// </summary>
        /// <param name="request">the request to execute</param>
        /// <param name="result">the result to populate</param>
        /// <param name="usePerDataSourceTransactions">when true, commit or rollback each
        /// data source individually; when false, ignore transactional issues</param>
        private void Execute(IDataRequest request, DataRequestResult result,
            bool usePerDataSourceTransactions)
        {
            // assume we don't need a transaction, and don't instantiate one unless we do
            using (DataSourceTransactionCoordinator tc = 
                   usePerDataSourceTransactions ? new DataSourceTransactionCoordinator() : null)
            {
                // when any file data source cannot rollback, we report an error for those that
                // could rollback but failed; similiarly, if a transaction cannot be committed
                // we need to rollback any file changes also
                System.Collections.Generic.HashSet<FileDataAdapter> fileAdapters =
                    new System.Collections.Generic.HashSet<FileDataAdapter>();

                // Every instruction runs even after an earlier one fails, so the result can report
                // each failure, but only an all-success run commits.
                foreach (IDataInstruction i in request.Instructions)
                {
                    // DataSource lookup results will be cached in the provider
                    // where appropriate, minimising overhead
                    if (m_provider.Initialised)
                    {
                        IDataInstructionInfo info = m_provider.GetDataInstructionInfo(i.Name);
                        if (info.Status == ConfigurationStatus.Ok)
                        {
                            ExecuteInstruction(i, info, result, tc, fileAdapters);
                        }
                        else
                        {
                            AddDataInstructionStatus(result, i,
                                InstructionStatus.ConfigurationProblem);
                        }
                    }
                    else
                    {
                        AddDataInstructionStatus(result, i,
                            InstructionStatus.ConfigurationProviderNotInitialised);
                    }
                }

                // File adapters are committed or rolled back only after all instructions finish,
                // so one failure anywhere undoes file changes too.
                if (result.Completed)
                {
                    // assuming we have per-data source transactions to commit
                    // which are not nested within an ambient transaction, commit them
                    if (tc != null)
                    {
                        // Committed before the files; if this throws, the file commit below does
                        // not run.
                        tc.Complete();
                    }

                    // if we have any file changes to commit, commit them
                    foreach (FileDataAdapter fda in fileAdapters)
                    {
                        fda.Commit();
                    }
                }
                else
                {
                    // something went wrong, so rollback any file changes
                    // or inform consumers about the problem
                    foreach (FileDataAdapter fda in fileAdapters)
                    {
                        fda.Rollback();
                    }
                }
            }
        }

        /// <summary>Attempt to start the DTC service if it is stopped or paused</summary>
        /// <returns>true when started, otherwise false</returns>
        private static bool StartDtcServiceIfNecessary()
        {
            bool result = false;

            string serviceName = GetDtcServiceName();

            // open a control for the service
            ServiceController sc = new ServiceController(serviceName);
            try
            {
                // A running service returns true at once, without any waiting.
                if (sc.Status == ServiceControllerStatus.Running)
                {
                    result = true;
                }
                else
                {
                    // wait for the service to shut down if necessary
                    if (sc.Status == ServiceControllerStatus.StopPending)
                    {
                        // Short waits; a wait that times out throws, and the service counts as not started.
                        sc.WaitForStatus(
                            ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(0.5d));
                    }
                    else if (sc.Status == ServiceControllerStatus.PausePending)
                    {
                        sc.WaitForStatus(
                            ServiceControllerStatus.Paused, TimeSpan.FromSeconds(0.5d));
                    }

                    // assuming the service is either stopped of paused,
                    // start or resume it respectively
                    if (sc.Status == ServiceControllerStatus.Stopped)
                    {
                        sc.Start();
                    }
                    else if (sc.Status == ServiceControllerStatus.Paused)
                    {
                        sc.Continue();
                    }

                    // wait for the service to be running
                    sc.WaitForStatus(ServiceControllerStatus.Running,
                        TimeSpan.FromSeconds(2.0d));

                    result = (sc.Status == ServiceControllerStatus.Running);
                }
            }
            catch (Win32Exception)
            {
                // no such service
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                // the service did not reach the awaited state in time
            }
            catch (InvalidOperationException)
            {
            }
            catch (NotImplementedException)
            {
                // no service control on this platform (Mono), hence no DTC
            }

            return result;
        }

        /// <summary>Gets the name of the DTC service from application configuration,
        /// or a default value if not specified</summary>
        /// <returns>the DTC service name</returns>
        private static string GetDtcServiceName()
        {
            string result = ConfigurationManager.AppSettings["DtcServiceName"];

            // Used only when the app setting is absent; an empty setting is passed through as is.
            return result ?? "Distributed Transaction Coordinator";
        }

        /// <summary>Execute an instruction in line</summary>
        /// <param name="instruction">the instruction to execute</param>
        /// <param name="info">the data source information for the instruction</param>
        /// <param name="result">the result to populate</param>
        /// <param name="tc">when per-data source transactions are in use,
        /// the transaction coordinator; otherwise null</param>
        /// <param name="fileAdapters">the file adapters in use by the request</param>
        private void ExecuteInstruction(IDataInstruction instruction, IDataInstructionInfo info,
            DataRequestResult result, DataSourceTransactionCoordinator tc,
            System.Collections.Generic.HashSet<FileDataAdapter> fileAdapters)
        {
            switch (info.Type)
            {
                case DataSourceType.Database:
                    ExecuteInstructionOnDatabase(instruction, info, result, tc);
                    break;
                case DataSourceType.File:
                    ExecuteInstructionOnFile(instruction, info, result, tc, fileAdapters);
                    break;
                default:
                    AddDataInstructionStatus(result, instruction, InstructionStatus.ConfigurationProblem);
                    break;
            }
        }

        /// <summary>Execute an instruction against a database in line</summary>
        /// <param name="instruction">the instruction to execute</param>
        /// <param name="info">the data source information for the instruction</param>
        /// <param name="result">the result to populate</param>
        /// <param name="tc">when per-data source transactions are in use,
        /// the transaction coordinator; otherwise null</param>
        private void ExecuteInstructionOnDatabase(IDataInstruction instruction, IDataInstructionInfo info,
            DataRequestResult result, DataSourceTransactionCoordinator tc)
        {
            // acquire a database instance
            Database db = GetDatabase(info.InitialisationData, info.FullTypeName);
            // A null Database means the provider factory type could not be resolved, and that null
            // stays cached for the connection string.
            if (db == null)
            {
                AddDataInstructionStatus(result, instruction, InstructionStatus.NoDbProviderFactory);
                return;
            }

            // depending on the action, make a distinction
            switch (instruction.Action)
            {
                case DataAction.Fill:
                    ExecuteFillInstructionOnDatabase(instruction, result, db, tc);
                    break;
                // Every action other than Fill is treated as an update.
                default:
                    ExecuteUpdateInstructionOnDatabase(instruction, result, db, tc);
                    break;
            }
        }

        /// <summary>Execute an instruction that fills a DataSet with the results
        /// of a SELECt command or a call to a method/procedure that yeilds a DataSet
        /// or DataReader, against a database in line</summary>
        /// <param name="instruction">the instruction to execute</param>
        /// <param name="result">the result to populate</param>
        /// <param name="db">the database against which to operate</param>
        /// <param name="tc">when per-data source transactions are in use,
        /// the transaction coordinator; otherwise null</param>
        private void ExecuteFillInstructionOnDatabase(IDataInstruction instruction,
            DataRequestResult result, Database db, DataSourceTransactionCoordinator tc)
        {
            // get the SELECT or SProc/SFunction header, and check it is valid
            ISqlHeader header = m_provider.GetSqlHeader(instruction.Name, SqlOperationType.Select);
            if (header.Status != ConfigurationStatus.Ok)
            {
                AddDataInstructionStatus(result, instruction, InstructionStatus.ConfigurationProblem);
                return;
            }

            // ensure the client is providing the right number and types of parameters
            if (!ParameterExpectationsAreMet(header, instruction))
            {
                AddDataInstructionStatus(result, instruction, InstructionStatus.ParameterMismatch);
                return;
            }

            // create a command containing the text
            string commandText = header.Text;
            // Both branches dispose the command once the fill completes or fails.
            if (header.IsStoredProcedure)
            {
                // command is representing a stored procedure or SQL Function
                using (DbCommand cmd = db.GetStoredProcCommand(commandText))
                {
                    SetParametersAndFillDataSet(db, cmd, tc, header.Parameters, instruction, result);
                }
            }
            else
            {
                // command represents SQL text
                using (DbCommand cmd = db.GetSqlStringCommand(commandText))
                {
                    SetParametersAndFillDataSet(db, cmd, tc, header.Parameters, instruction, result);
                }
            }
        }

        /// <summary>Are the parameter expectations of an instruction being met by a SQL Header?</summary>
        /// <param name="header">the header to examine for parameter expectations</param>
        /// <param name="instruction">the instruction to examine</param>
        private bool ParameterExpectationsAreMet(ISqlHeader header, IDataInstruction instruction)
        {
            // For fills every IN parameter must come from the client, since there is no row to
            // read Original or Current values from.
            var allIncomingParameters = header.Parameters.Where(p => !p.IsOut);
            var incomingClientParameters = allIncomingParameters.Where(p => p.ValueSource == ParameterValueSource.Client);

            // Both conditions must hold, so a fill header with any row-sourced IN parameter is
            // rejected as ParameterMismatch whatever the client sends.
            return incomingClientParameters.Count() == allIncomingParameters.Count()
                && incomingClientParameters.Count() == (instruction.SelectParameterValues == null ? 0 : instruction.SelectParameterValues.Length);
        }

        /// <summary>
        /// Given a header for a command to execute, add and populate a parameter
        /// for each of the header's parameters, obtaining the values from an instruction
        /// in the order in which they appear in an instruction's appropriate collection
        /// based on the operation type.  Also add and popluate any output parameters
        /// from the header's parameter specifications (regardless of operation type).
        /// In the case of distributed transactions, ensure the command is execute
        /// within that transaction.
        /// </summary>
        /// <param name="db">the database against which the command will execute</param>
        /// <param name="cmd">the command that will execute</param>
        /// <param name="tc">when per-data source transactions are in use,
        /// the transaction coordinator; otherwise null</param>
        /// <param name="parameters">the parameter specifications from the header</param>
        /// <param name="instruction">the instruction being processed</param>
        /// <param name="result">the result to populate</param>
        private void SetParametersAndFillDataSet(Database db, DbCommand cmd, DataSourceTransactionCoordinator tc,
            IParameter[] parameters, IDataInstruction instruction, DataRequestResult result)
        {
            object[] paramValues = instruction.SelectParameterValues;

            // Safe to index without bounds checks only because ParameterExpectationsAreMet has
            // already matched the value count to the IN parameter count.
            int i = 0;  // param values index
            foreach (IParameter p in parameters)
            {
                if (p.IsOut)
                {
                    db.AddOutParameter(cmd, p.Name, p.Type, p.OutParamMaxSize);
                }
                else
                {
                    // Values are taken in header order, skipping OUT parameters; for example a
                    // header of IN a, OUT b, IN c uses values[0] for a and values[1] for c.
                    db.AddInParameter(cmd, p.Name, p.Type, paramValues[i++]);
                } 
            }

            try
            {
                if (tc == null)
                {
                    // no per-data source transaction in use, so ignore transaction management
                    db.LoadDataSet(cmd, result.DataSet, instruction.TableNames);
                }
                else
                {
                    // The coordinator hands over the per-database transaction, so every
                    // instruction against one database shares a single transaction.
                    tc.PerformWithinTransaction(
                        db, t => db.LoadDataSet(cmd, result.DataSet, instruction.TableNames, t));
                }
            }
            catch (FormatException)
            {
                AddDataInstructionStatus(result, instruction, InstructionStatus.ParameterFormatMismatch);
            }
            catch (DbException)
            {
                // Only FormatException and DbException are reported as statuses; any other
                // exception leaves Execute and unwinds the transaction scope.
                AddDataInstructionStatus(result, instruction, InstructionStatus.Error);
            }
        }

        /// <summary>Execute an instruction that updates a data source based upon the data in a DataSet,
        /// against a database in line</summary>
        /// <param name="instruction">the instruction to execute</param>
        /// <param name="result">the result to populate</param>
        /// <param name="db">the database against which to operate</param>
        /// <param name="tc">when per-data source transactions are in use,
        /// the transaction coordinator; otherwise null</param>
        private void ExecuteUpdateInstructionOnDatabase(
            IDataInstruction instruction, DataRequestResult result,
            Database db, DataSourceTransactionCoordinator tc)
        {
            // ensures we have exactly one table name, matching something in
            // the passed data set
            string tableName;
            // Null table names are allowed for databases, which leads to the one-command-at-a-time
            // path in ExecuteUpdateCommands.
            if (!TableNamesMatchExpectations(instruction, result, true, out tableName))
            {
                return;
            }

            // obtain the authoring headers for the insert, update, and delete operations
            // against the underlying database, checking them for validity
            var opTypes = s_updateOpTypes;
            // Headers are fetched in s_updateOpTypes order, insert then update then delete, and
            // ToArray stops the query from hitting the provider again on each later pass.
            var headerBundles = (from op in opTypes select new {OpType = op, Header = m_provider.GetSqlHeader(instruction.Name, op)}).ToArray();
            // NoMatchFound is allowed because an instruction may configure only some of insert,
            // update and delete; any other non-Ok status rejects the whole instruction.
            if (headerBundles.Any(c => c.Header.Status != ConfigurationStatus.Ok && 
                                        c.Header.Status != ConfigurationStatus.NoMatchFound))
            {
                AddDataInstructionStatus(result, instruction, InstructionStatus.ConfigurationProblem);
                return;
            }

            // create a command object for each operation and the values provided by the client describing the
            //   parameters of these operations (and validate them)
            var commandBundles = (from c in headerBundles
                                  select   new {c.OpType, c.Header, Command = CreateCommand(db, c.Header)}).ToArray();

            // From here on, we need to ensure command object disposal via the finally block outside of the 'try' statement.
            try
            {
                bool parameterExpectationsMet = true;
                bool parameterDefinitionValid = true;
                // Stops at the first operation whose client values do not match, so later commands
                // keep no parameters; that is harmless since nothing runs on mismatch.
                foreach (var commandBundle in commandBundles)
                {
                    var header = commandBundle.Header;
                    if (header.Status == ConfigurationStatus.Ok)
                    {
                        var allParamValues = GetParameterValuesForOperation(instruction, commandBundle.OpType);
                        // Compares the client value count with the header's client IN parameters,
                        // treating a null array as zero values.
                        parameterExpectationsMet = ParameterExpectationsAreMet(header, allParamValues);
                        if (!parameterExpectationsMet)
                        {
                            break;
                        }

                        parameterDefinitionValid = SetParameters(db, commandBundle.Command, header, allParamValues);
                        if (!parameterDefinitionValid)
                        {
                            break;
                        }
                    }
                }

                if (!parameterExpectationsMet)
                {
                    AddDataInstructionStatus(result, instruction, InstructionStatus.ParameterMismatch);
                }
                else if (!parameterDefinitionValid)
                {
                    AddDataInstructionStatus(result, instruction, InstructionStatus.ParameterDefinitionProblem);
                }
                else if (commandBundles.All(c => c.Command == null))
                {
                    AddDataInstructionStatus(result, instruction, InstructionStatus.NoUpdateCommandsFound);
                }
                else
                {
                    // First never throws here because every op type in s_updateOpTypes has exactly
                    // one bundle; a Command may still be null and is passed on as such.
                    DbCommand insertCommand = commandBundles.First(c => c.OpType == SqlOperationType.Insert).Command;
                    DbCommand updateCommand = commandBundles.First(c => c.OpType == SqlOperationType.Update).Command;
                    DbCommand deleteCommand = commandBundles.First(c => c.OpType == SqlOperationType.Delete).Command;
                    ExecuteUpdateCommands(result.DataSet, db, tc, insertCommand, updateCommand, deleteCommand, tableName);
                }
            }
            catch (FormatException)
            {
                AddDataInstructionStatus(result, instruction, InstructionStatus.ParameterFormatMismatch);
            }
            catch (DbException)
            {
                AddDataInstructionStatus(result, instruction, InstructionStatus.Error);
            }
            finally
            {
                // ensure disposal of command objects
                commandBundles.ToList().ForEach(c => { if (c.Command != null) c.Command.Dispose(); });
            }
        }

        /// <summary>Are table name expectations for an update instruction met?</summary>
        /// <param name="instruction">the instruction to test</param>
        /// <param name="result">the update consequences to report on</param>
        /// <param name="allowNull">allow a null table name specification?</param>
        /// <param name="tableName">set to the single table name in the instruction, when
        /// expectations are met</param>
        private static bool TableNamesMatchExpectations(IDataInstruction instruction, DataRequestResult result,
            bool allowNull, out string tableName)
        {
            // Each failure branch adds exactly one status, so a rejected instruction always shows
            // up in the result with the reason for rejection.
            bool tableNamesValid = true;
            tableName = null;

            // no table name is OK, since the provider may return it
            // in a select header
            if (instruction.TableNames == null)
            {
                if (!allowNull)
                {
                    AddDataInstructionStatus(result, instruction, InstructionStatus.MissingTableName);
                    tableNamesValid = false;
                }
            }
            else if (instruction.TableNames.Length != 1)
            {
                // no support for multiple tables
                AddDataInstructionStatus(result,
                    instruction, InstructionStatus.TableNameAmbiguity);
                tableNamesValid = false;
            }
            else if (result.DataSet == null)
            {
                // no data to update
                AddDataInstructionStatus(result, instruction, InstructionStatus.TableNameWithNoDataSet);
                tableNamesValid = false;
            }
            else
            {
                tableName = instruction.TableNames.First();
                // table specified, but doesn't exist in the data provided
                string tn = tableName;
                // The match is an ordinal, case-sensitive string comparison on TableName.
                if (!result.DataSet.Tables.Cast<DataTable>().Any(t => t.TableName == tn))
                {
                    AddDataInstructionStatus(result, instruction, InstructionStatus.MissingTable);
                    tableNamesValid = false;
                }
            }

            return tableNamesValid;
        }

        /// <summary>
        /// For each (possibly null) insert/update/delete command in turn, perform an update.
        /// </summary>
        /// <param name="ds">the dataset containing the data to update the source store</param>
        /// <param name="db">The database that will perform the update</param>
        /// <param name="tc">when per-data source transactions are in use,
        /// the transaction coordinator; otherwise null</param>
        /// <param name="insertCommand">The insertion command, or null</param>
        /// <param name="updateCommand">The update command, or null</param>
        /// <param name="deleteCommand">The deletion command, or null</param>
        /// <param name="tableName">the single table in <paramref name="ds"/> that contains the rows
        /// to update, or null if no table name was specified</param>
        private void ExecuteUpdateCommands(DataSet ds, Database db, DataSourceTransactionCoordinator tc,
            DbCommand insertCommand, DbCommand updateCommand, DbCommand deleteCommand, string tableName)
        {
            // A null table name reaches here only when the instruction named no tables, so there
            // are no rows to adapt and each command runs once on its own parameters.
            if (tableName == null)
            {
                // no table name, so must execute each command one at a time to perform
                // the required operations one set of values at a time
                foreach (DbCommand command in (new DbCommand[] {insertCommand, updateCommand, deleteCommand}).Where(c => c != null))
                {
                    if (tc == null)
                    {
                        // no per-data source transaction in use, so ignore transaction management
                        db.ExecuteNonQuery(command);
                    }
                    else
                    {
                        tc.PerformWithinTransaction(
                            db, t => db.ExecuteNonQuery(command, t));
                    }
                }
            }
            else
            {
                // The batch probe result is remembered per Database, so only the first update
                // against a given database pays for a possible NotSupportedException.
                bool? supportBatchUpdates = SupportsBatchUpdates(db);

                if (tc == null)  // no per-data source transaction in use, hence ignore transaction management
                {
                    // If we don't know, then try and see. If the provider does not support batch updating, we'll get a NotSupportedException.
                    if (!supportBatchUpdates.HasValue)
                    {
                        try
                        {
                            // A batch size of 0 asks the provider for its largest batch; providers
                            // without batch support throw NotSupportedException, which selects the
                            // unbatched call below.
                            db.UpdateDataSet(ds, tableName, insertCommand, updateCommand, deleteCommand, UpdateBehavior.Continue, 0);
                            SupportsBatchUpdates(db, true);
                        }
                        catch (NotSupportedException)
                        {
                            // Recorded before the retry so that, even if the unbatched call also
                            // fails, later updates on this database skip the batch attempt.
                            SupportsBatchUpdates(db, false);
                            // Runs the same update without a batch size; reached only after the
                            // batch attempt threw.
                            db.UpdateDataSet(ds, tableName, insertCommand, updateCommand, deleteCommand, UpdateBehavior.Continue);
                        }
                    }
                    else if (supportBatchUpdates == true)
                    {
                        db.UpdateDataSet(ds, tableName, insertCommand, updateCommand, deleteCommand, UpdateBehavior.Continue, 0);
                    }
                    else
                    {
                        db.UpdateDataSet(ds, tableName, insertCommand, updateCommand, deleteCommand, UpdateBehavior.Continue);
                    }
                }
                else // within a per-data source DTC transaction
                {
                    if (!supportBatchUpdates.HasValue)
                    {
                        try
                        {
                            // Same probe as the non-transactional branch, but both attempts run
                            // inside the coordinator's transaction for this database.
                            tc.PerformWithinTransaction(
                                db, t => db.UpdateDataSet(ds, tableName, insertCommand, updateCommand, deleteCommand, t, 0));
                            SupportsBatchUpdates(db, true);
                        }
                        catch (NotSupportedException)
                        {
                            SupportsBatchUpdates(db, false);
                            tc.PerformWithinTransaction(
                                db, t => db.UpdateDataSet(ds, tableName, insertCommand, updateCommand, deleteCommand, t));
                        }
                    }
                    else if (supportBatchUpdates == true)
                    {
                            tc.PerformWithinTransaction(
                                db, t => db.UpdateDataSet(ds, tableName, insertCommand, updateCommand, deleteCommand, t, 0));
                    }
                    else
                    {
                        tc.PerformWithinTransaction(
                            db, t => db.UpdateDataSet(ds, tableName, insertCommand, updateCommand, deleteCommand, t));
                    }
                }
            }
        }

        private bool? SupportsBatchUpdates(Database db)
        {
            // Returns null rather than false when the database has not been tried, so the caller
            // can tell "unknown" apart from "not supported".
            return (m_batchUpdatingDatabases.ContainsKey(db) ? m_batchUpdatingDatabases[db] : (bool?)null);
        }

        private void SupportsBatchUpdates(Database db, bool value)
        {
            m_batchUpdatingDatabases[db] = value;
        }

        /// <summary>Create a command from the passed header, assuming valid 'Ok' status</summary>
        /// <param name="db">the database to create the command for</param>
        /// <param name="header">the header to create the command from</param>
        /// <returns>the created command, or null if the header status was not 'Ok'</returns>
        private DbCommand CreateCommand(Database db, ISqlHeader header)
        {
            DbCommand command = null;
            if (header.Status == ConfigurationStatus.Ok)
            {
                string commandText = header.Text;
                if (header.IsStoredProcedure)
                {
                    command = db.GetStoredProcCommand(commandText);
                }
                else
                {
                    command = db.GetSqlStringCommand(commandText);
                }
            }

            return command;
        }

        /// <summary>
        /// Set parameters for the append operation using the OUT parameter designations obtained
        /// from the database header, adding them to the command object.
        /// Set parameters for other operations using the OUT parameter designations obtained
        /// from the database header, and the values obtained from the data instruction itself
        /// for parameters whose source is defined as the client, but obtaining values from
        /// the data row being operated on for any other source.
        /// </summary>
        /// <param name="db">the database the command will execute against</param>
        /// <param name="command">the command object to populate with parameters</param>
        /// <param name="header">the command definition to use</param>
        /// <param name="paramValues">the set of values for those parameters with a 'Client'
        /// source, given to us by the client; in the order expected by the command header</param>
        private bool SetParameters(Database db, DbCommand command, ISqlHeader header, object[] paramValues)
        {
            bool setParamsOk = true;

            // For each parameter defined in the command header, determine its expected source (IN parameters only).
            // If the value is expected from the client, then obtain it from the instruction object itself.
            // Otherwise, obtain it from the source column of the data set row being updated.
            int paramValuesIndx = 0;
            DataRowVersion sourceVersion;
            foreach (IParameter parameter in header.Parameters)
            {
                if (parameter.IsOut)
                {
                    db.AddOutParameter(command, parameter.Name, parameter.Type, parameter.OutParamMaxSize);
                }
                else
                {
                    if (parameter.ValueSource == ParameterValueSource.Client)
                    {
                        // Client values are consumed in header order across client IN parameters
                        // only; row-sourced and OUT parameters do not advance the index.
                        db.AddInParameter(command, parameter.Name, parameter.Type, paramValues[paramValuesIndx++]);
                    }
                    else
                    {
                        // Based upon the parameter source specification, determine
                        // which value to obtain from the data set row.
                        setParamsOk = GetDataRowVersion(parameter.ValueSource, out sourceVersion);
                        // Any value source other than Client, Original or Current stops here and
                        // reports ParameterDefinitionProblem; parameters already added remain on
                        // the command.
                        if (!setParamsOk)
                            break;
                        // Binds the parameter to a column, so the adapter reads the Original or
                        // Current value of each row it updates.
                        db.AddInParameter(command, parameter.Name, parameter.Type, parameter.SourceColumn, sourceVersion);
                    }
                }
            }
            return setParamsOk;
        }

        private bool ParameterExpectationsAreMet(ISqlHeader header, object[] paramValues)
        {
            // A null value array counts as zero, so a header with no client IN parameters accepts
            // null.
            int paramValuesCount = paramValues == null ? 0 : paramValues.Length;
            int headerValueParamsCount =
                    (from IParameter p in header.Parameters
                     where !p.IsOut &&
                            p.ValueSource == ParameterValueSource.Client
                     select p).Count();
            return paramValuesCount == headerValueParamsCount;
        }

        /// <summary>Obtain the array of parameter values for an instruction and SQL operation</summary>
        /// <param name="instruction">the instruction to obtain the parameter value array from</param>
        /// <param name="opType">the type of SQL operation: append, update or delete</param>
        /// <returns>the array of parameter values</returns>
        private static object[] GetParameterValuesForOperation(IDataInstruction instruction, SqlOperationType opType)
        {
            switch (opType)
            {
                case SqlOperationType.Insert:
                    return instruction.InsertParameterValues;
                case SqlOperationType.Update:
                    return instruction.UpdateParameterValues;
                default:
                    // SqlOperationType.Delete:
                    return instruction.DeleteParameterValues;
            }
        }

        /// <summary>
        /// Translate a parameter source specification into a <see cref="DataRowVersion"/>
        /// </summary>
        /// <param name="valueSource">the parameter set value source</param>
        /// <param name="version">Set to the <paramref name="version"/> corresponding to the <paramref name="valueSource"/></param>
        /// <returns>true if valueSource is one of Original or Current, false otherwise</returns>
        private static bool GetDataRowVersion(ParameterValueSource valueSource, out DataRowVersion version)
        {
            bool validParameterSourceType = true;
            switch (valueSource)
            {
                case ParameterValueSource.Original:
                    version = DataRowVersion.Original;
                    break;
                case ParameterValueSource.Current:
                    version = DataRowVersion.Current;
                    break;
                // Default is assigned only to satisfy the out parameter; the false return is what
                // callers act on.
                default:
                    validParameterSourceType = false;
                    version = DataRowVersion.Default;
                    break;
            }
            return validParameterSourceType;
        }

        /// <summary>Obtain and cache a database from the connection string and its DbProvider</summary>
        /// <param name="connectionString">the database connection string</param>
        /// <param name="providerFactoryAssemblyQualifiedName">the assembly qualified fully
        /// qualified name of the DbProviderFactory</param>
        /// <returns>the database</returns>
        private Database GetDatabase(string connectionString, string providerFactoryAssemblyQualifiedName)
        {
            // connection objects are created on the fly, and often closed and destroyed,
            // hence are not useful to cache.  Databases themselves wrap the DbProviderFactory
            // and connection string only, and should be cached
            Database db;
            // A cached null is found by TryGetValue too, so a failed factory lookup is not retried
            // for this connection string.
            if (!m_databases.TryGetValue(connectionString, out db))
            {
                DbProviderFactory factory = GetDbProviderFactory(providerFactoryAssemblyQualifiedName);
                if (factory == null)
                {
                    db = null;
                }
                else
                {
                    db = new GenericDatabase(connectionString, factory);
                    
                }
                m_databases[connectionString] = db;
            }

            return db;
        }

        /// <summary>Obtain and cache a DbProviderFactory</summary>
        /// <param name="providerFactoryAssemblyQualifiedName">the assembly qualified fully
        /// qualified name of the DbProviderFactory</param>
        /// <returns>the DbProviderFactory, or null when none can be established</returns>
        private DbProviderFactory GetDbProviderFactory(string providerFactoryAssemblyQualifiedName)
        {
            DbProviderFactory factory;
            if (!m_providerFactories.TryGetValue(providerFactoryAssemblyQualifiedName, out factory))
            {
                factory = CreateDbProviderFactory(providerFactoryAssemblyQualifiedName);
                m_providerFactories[providerFactoryAssemblyQualifiedName] = factory;
            }

            return factory;
        }

        /// <summary>Attempt to create a DbProviderFactory instance by
        /// searching its Type for either a publically available static
        /// field called 'Instance' which will yeild a non-null instance,
        /// else a parameterless constructor to create the instance</summary>
        /// <param name="providerFactoryAssemblyQualifiedName">the assembly qualified fully
        /// qualified name of the DbProviderFactory</param>
        /// <returns>the DbProviderFactory, or null when unsuccessful</returns>
        private DbProviderFactory CreateDbProviderFactory(string providerFactoryAssemblyQualifiedName)
        {
            DbProviderFactory factory = null;

            try
            {
                Type providerFactoryType = Type.GetType(providerFactoryAssemblyQualifiedName);
                // IsAssignableFrom returns false for a null type, so an unknown type name gives a
                // null factory instead of an exception.
                if (s_dbProviderFactoryType.IsAssignableFrom(providerFactoryType))
                {
                    // Try its static 'Instance' member
                    System.Reflection.FieldInfo instFi = providerFactoryType.GetField("Instance",
                        System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
                    // A public static Instance field takes precedence over the constructor,
                    // matching how providers register singleton factories.
                    if (instFi == null)
                    {
                        if (providerFactoryType.HasDefaultConstructor())
                        {
                            factory = (DbProviderFactory)Activator.CreateInstance(providerFactoryType);
                        }
                    }
                    else
                    {
                        // The as cast yields null when Instance holds something that is not a
                        // DbProviderFactory.
                        factory = instFi.GetValue(null) as DbProviderFactory;
                    }
                }
            }
            catch
            {
                // most likely to be some form of TypeLoadException
            }

            return factory;
        }

        /// <summary>Execute an instruction against a file data source in line</summary>
        /// <param name="instruction">the instruction to execute</param>
        /// <param name="info">the data source information for the instruction</param>
        /// <param name="result">the result to populate</param>
        /// <param name="tc">unused, because there is no transactional semantic for files</param>
        /// <param name="fileAdapters">the file adapters in use by the request</param>
        private void ExecuteInstructionOnFile(IDataInstruction instruction, IDataInstructionInfo info,
            DataRequestResult result, DataSourceTransactionCoordinator tc,
            System.Collections.Generic.HashSet<FileDataAdapter> fileAdapters)
        {
            // acquire a file data adapter instance
            FileDataAdapter fda = GetFileDataAdapter(info.FullTypeName, info.InitialisationData);
            if (fda == null)
            {
                AddDataInstructionStatus(result, instruction, InstructionStatus.NoFileDataAdapter);
                return;
            }

            // remember the adapter for commit and rollback purposes later
            fileAdapters.Add(fda);

            // assume the processing information is the path of the file
            fda.SetFilePath(info.InitialisationData);

            // depending on the action, make a distinction
            switch (instruction.Action)
            {
                case DataAction.Fill:
                    ExecuteFillInstructionOnFile(instruction, result, fda, tc);
                    break;
                default:
                    ExecuteUpdateInstructionOnFile(instruction, result, fda, tc);
                    break;
            }
        }

        /// <summary>Obtain and cache a file data adapter from the file data provider
        /// type name string and the path of the file to associate with it</summary>
        /// <param name="typeName">the assembly qualified type name of the adapter</param>
        /// <param name="filePath">the path and file name of the file to associate with the adapter</param>
        /// <returns>the file data adapter, or null if one cannot be created</returns>
        private FileDataAdapter GetFileDataAdapter(string typeName, string filePath)
        {
            FileDataAdapter fda;
            StringPair sp = new StringPair
            {
                TypeName = typeName,
                FilelPath = filePath
            };
            if (!m_fileDataAdapters.TryGetValue(sp, out fda))
            {
                fda = CreateFileDataAdapter(sp.TypeName);
                // A null adapter is cached too, so a type that cannot be created is not retried
                // for this pair.
                m_fileDataAdapters[sp] = fda;
            }

            return fda;
        }

        /// <summary>Create an instance of a file data adapter type</summary>
        /// <param name="typeName">the assembly qualified type name of the adapter</param>
        /// <returns>the file data adapter, or null if one cannot be created</returns>
        private FileDataAdapter CreateFileDataAdapter(string typeName)
        {
            FileDataAdapter fda = null;

            try
            {
                Type fdaType = Type.GetType(typeName);

                // ensure thorough validation of the type
                if ((typeof(FileDataAdapter)).IsAssignableFrom(fdaType))
                {
                    fda = (FileDataAdapter)Activator.CreateInstance(fdaType);
                }
            }
            catch
            {
                // ignore, obviously caused by failure to load the
                // assembly, or no public parameterless instance constructor etc.
            }

            return fda;
        }

        /// <summary>Execute an instruction that fills a DataSet against a file data source in line</summary>
        /// <param name="instruction">the instruction to execute</param>
        /// <param name="result">the result to populate</param>
        /// <param name="fda">the file data adapter against which to execute</param>
        /// <param name="tc">unused, because there is no transactional semantic for files</param>
        private void ExecuteFillInstructionOnFile(IDataInstruction instruction, DataRequestResult result,
            FileDataAdapter fda, DataSourceTransactionCoordinator tc)
        {
            try
            {
                fda.Fill(result.DataSet, instruction.TableNames, instruction.SelectParameterValues);
            }
            catch
            {
                AddDataInstructionStatus(result, instruction, InstructionStatus.Error);
            }
        }

        /// <summary>Execute an instruction that updates a data source based upon the data in a DataSet,
        /// against a file data source in line</summary>
        /// <param name="instruction">the instruction to execute</param>
        /// <param name="result">the result to populate</param>
        /// <param name="fda">the file data adapter against which to execute</param>
        /// <param name="tc">unused, because there is no transactional semantic for files</param>
        private void ExecuteUpdateInstructionOnFile(
            IDataInstruction instruction, DataRequestResult result,
            FileDataAdapter fda, DataSourceTransactionCoordinator tc)
        {
            string tableName;
            // Unlike databases, files require a table name; a null TableNames gives
            // MissingTableName.
            if (TableNamesMatchExpectations(instruction, result, false, out tableName))
            {
                try
                {
                    fda.Update(result.DataSet, tableName);
                }
                catch
                {
                    AddDataInstructionStatus(result, instruction, InstructionStatus.Error);
                }
            }
        }

        /// <summary>Add a new status for an instruction to a data request result</summary>
        /// <param name="result">the results to add the status to</param>
        /// <param name="instruction">the instruction to acheive the status</param>
        /// <param name="status">the instruction's status</param>
        private static void AddDataInstructionStatus(DataRequestResult result, IDataInstruction instruction,
            InstructionStatus status)
        {
            // Adding a status is what makes result.Completed false, which both commit decisions
            // depend on.
            result.Add(new DataInstructionStatus
            {
                Instruction = instruction,
                Status = status
            });
        }

        #endregion

        #region field and type definitions

        /// <summary> Order of operations when performing updates against a database</summary>
        // ReSharper disable once InconsistentNaming
        private static readonly SqlOperationType[] s_updateOpTypes =
            {
                SqlOperationType.Insert,
                SqlOperationType.Update,
                SqlOperationType.Delete
            };

        // cached data
        private static readonly Type s_dbProviderFactoryType = typeof(DbProviderFactory);

        /// <summary>
        /// Used as a dictionary key; as a struct of two strings it gets value equality, so two
        /// pairs with equal strings find the same adapter.
        /// </summary>
        private struct StringPair
        {
            public string TypeName;
            public string FilelPath;
        }

        private IConfigurationProvider m_provider;

        #endregion
    }
}
