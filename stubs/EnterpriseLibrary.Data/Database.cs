// Stand-in for the Enterprise Library Data Access Application Block, written from DALLETRA's callers:
// commands, parameters, DataSet loading, non-queries and DataSet updates over a DbProviderFactory
// and a connection string. Instances keep reference equality (callers key dictionaries by them).
using System;
using System.Data;
using System.Data.Common;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public abstract class Database
    {
        private readonly string m_connectionString;
        private readonly DbProviderFactory m_dbProviderFactory;

        protected Database(string connectionString, DbProviderFactory dbProviderFactory)
        {
            if (string.IsNullOrEmpty(connectionString))
                throw new ArgumentException("A connection string is required.", "connectionString");
            if (dbProviderFactory == null)
                throw new ArgumentNullException("dbProviderFactory");

            m_connectionString = connectionString;
            m_dbProviderFactory = dbProviderFactory;
        }

        #region connections and commands

        public virtual DbConnection CreateConnection()
        {
            DbConnection connection = m_dbProviderFactory.CreateConnection();
            connection.ConnectionString = m_connectionString;
            return connection;
        }

        public virtual DbCommand GetStoredProcCommand(string storedProcedureName)
        {
            return CreateCommand(CommandType.StoredProcedure, storedProcedureName);
        }

        public virtual DbCommand GetSqlStringCommand(string query)
        {
            return CreateCommand(CommandType.Text, query);
        }

        private DbCommand CreateCommand(CommandType commandType, string commandText)
        {
            if (string.IsNullOrEmpty(commandText))
                throw new ArgumentException("A command text is required.", "commandText");

            DbCommand command = m_dbProviderFactory.CreateCommand();
            command.CommandType = commandType;
            command.CommandText = commandText;
            return command;
        }

        #endregion

        #region parameters

        public void AddInParameter(DbCommand command, string name, DbType dbType, object value)
        {
            AddParameter(command, name, dbType, 0, ParameterDirection.Input, string.Empty, DataRowVersion.Default, value);
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType, string sourceColumn, DataRowVersion sourceVersion)
        {
            AddParameter(command, name, dbType, 0, ParameterDirection.Input, sourceColumn, sourceVersion, null);
        }

        public void AddOutParameter(DbCommand command, string name, DbType dbType, int size)
        {
            AddParameter(command, name, dbType, size, ParameterDirection.Output, string.Empty, DataRowVersion.Default, DBNull.Value);
        }

        private void AddParameter(DbCommand command, string name, DbType dbType, int size,
            ParameterDirection direction, string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            if (command == null)
                throw new ArgumentNullException("command");

            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = dbType;
            parameter.Size = size;
            parameter.Direction = direction;
            parameter.SourceColumn = sourceColumn;
            parameter.SourceVersion = sourceVersion;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        #endregion

        #region LoadDataSet and ExecuteNonQuery

        /// <summary>Fills the DataSet with each result set of the command, the first into
        /// tableNames[0], the second into tableNames[1] and so on.</summary>
        public virtual void LoadDataSet(DbCommand command, DataSet dataSet, string[] tableNames)
        {
            using (DbConnection connection = OpenConnection())
            {
                command.Connection = connection;
                DoLoadDataSet(command, dataSet, tableNames);
            }
        }

        public virtual void LoadDataSet(DbCommand command, DataSet dataSet, string[] tableNames, DbTransaction transaction)
        {
            PrepareCommand(command, transaction);
            DoLoadDataSet(command, dataSet, tableNames);
        }

        public virtual int ExecuteNonQuery(DbCommand command)
        {
            using (DbConnection connection = OpenConnection())
            {
                command.Connection = connection;
                return command.ExecuteNonQuery();
            }
        }

        public virtual int ExecuteNonQuery(DbCommand command, DbTransaction transaction)
        {
            PrepareCommand(command, transaction);
            return command.ExecuteNonQuery();
        }

        private void DoLoadDataSet(DbCommand command, DataSet dataSet, string[] tableNames)
        {
            if (tableNames == null || tableNames.Length == 0)
                throw new ArgumentException("At least one table name is required.", "tableNames");
            if (dataSet == null)
                throw new ArgumentNullException("dataSet");

            using (DbDataAdapter adapter = m_dbProviderFactory.CreateDataAdapter())
            {
                adapter.SelectCommand = command;

                string systemCreatedTableNameRoot = "Table";
                for (int i = 0; i < tableNames.Length; i++)
                {
                    if (string.IsNullOrEmpty(tableNames[i]))
                        throw new ArgumentException("Table names may not be empty.", "tableNames");
                    string systemCreatedTableName = (i == 0) ? systemCreatedTableNameRoot : systemCreatedTableNameRoot + i;
                    adapter.TableMappings.Add(systemCreatedTableName, tableNames[i]);
                }

                adapter.Fill(dataSet);
            }
        }

        #endregion

        #region UpdateDataSet

        public int UpdateDataSet(DataSet dataSet, string tableName, DbCommand insertCommand, DbCommand updateCommand,
            DbCommand deleteCommand, UpdateBehavior updateBehavior)
        {
            return UpdateDataSet(dataSet, tableName, insertCommand, updateCommand, deleteCommand, updateBehavior, null);
        }

        public int UpdateDataSet(DataSet dataSet, string tableName, DbCommand insertCommand, DbCommand updateCommand,
            DbCommand deleteCommand, UpdateBehavior updateBehavior, int? updateBatchSize)
        {
            // Unlike Enterprise Library, which opens a transaction here for
            // UpdateBehavior.Transactional and rolls it back on failure, this stub never opens
            // one. Rows written before a failing row therefore stay written.
            using (DbConnection connection = OpenConnection())
            {
                SetConnection(connection, null, insertCommand, updateCommand, deleteCommand);
                return DoUpdateDataSet(updateBehavior, dataSet, tableName, insertCommand, updateCommand, deleteCommand, updateBatchSize);
            }
        }

        public int UpdateDataSet(DataSet dataSet, string tableName, DbCommand insertCommand, DbCommand updateCommand,
            DbCommand deleteCommand, DbTransaction transaction)
        {
            return UpdateDataSet(dataSet, tableName, insertCommand, updateCommand, deleteCommand, transaction, null);
        }

        public int UpdateDataSet(DataSet dataSet, string tableName, DbCommand insertCommand, DbCommand updateCommand,
            DbCommand deleteCommand, DbTransaction transaction, int? updateBatchSize)
        {
            SetConnection(transaction.Connection, transaction, insertCommand, updateCommand, deleteCommand);
            return DoUpdateDataSet(UpdateBehavior.Transactional, dataSet, tableName, insertCommand, updateCommand, deleteCommand, updateBatchSize);
        }

        private int DoUpdateDataSet(UpdateBehavior behavior, DataSet dataSet, string tableName, DbCommand insertCommand,
            DbCommand updateCommand, DbCommand deleteCommand, int? updateBatchSize)
        {
            if (string.IsNullOrEmpty(tableName))
                throw new ArgumentException("A table name is required.", "tableName");
            if (insertCommand == null && updateCommand == null && deleteCommand == null)
                throw new ArgumentException("At least one command is required.");

            using (DbDataAdapter adapter = m_dbProviderFactory.CreateDataAdapter())
            {
                adapter.InsertCommand = insertCommand;
                adapter.UpdateCommand = updateCommand;
                adapter.DeleteCommand = deleteCommand;

                if (updateBatchSize.HasValue)
                {
                    // The base DbDataAdapter throws NotSupportedException for any size but 1; providers
                    // with batching override it.
                    adapter.UpdateBatchSize = updateBatchSize.Value;
                    foreach (DbCommand command in new[] { insertCommand, updateCommand, deleteCommand })
                    {
                        if (command != null)
                            command.UpdatedRowSource = UpdateRowSource.None;
                    }
                }

                adapter.ContinueUpdateOnError = (behavior == UpdateBehavior.Continue);
                return adapter.Update(dataSet.Tables[tableName]);
            }
        }

        #endregion

        #region helpers

        private DbConnection OpenConnection()
        {
            DbConnection connection = CreateConnection();
            try
            {
                connection.Open();
            }
            catch
            {
                connection.Dispose();
                throw;
            }
            return connection;
        }

        private static void PrepareCommand(DbCommand command, DbTransaction transaction)
        {
            if (command == null)
                throw new ArgumentNullException("command");
            if (transaction == null)
                throw new ArgumentNullException("transaction");

            command.Connection = transaction.Connection;
            command.Transaction = transaction;
        }

        private static void SetConnection(DbConnection connection, DbTransaction transaction, params DbCommand[] commands)
        {
            foreach (DbCommand command in commands)
            {
                if (command != null)
                {
                    command.Connection = connection;
                    command.Transaction = transaction;
                }
            }
        }

        #endregion
    }
}
