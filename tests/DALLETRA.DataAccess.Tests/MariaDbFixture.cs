using System;
using System.Data.Common;
using DALLETRA.DataAccessConfiguration;
using MySqlConnector;

namespace DALLETRA.DataAccess.Tests
{
    /// <summary>
    /// A configuration database made by SqlConfigurationHelper and a data database with an Item
    /// table, both on the test MariaDB, dropped afterwards.
    /// </summary>
    public class MariaDbFixture : IDisposable
    {
        /// <summary>
        /// The DALLETRA_TEST_MARIADB environment variable points the tests at another server;
        /// without it they use a local MariaDB on the default port.
        /// </summary>
        public static readonly string ServerConnectionString =
            Environment.GetEnvironmentVariable("DALLETRA_TEST_MARIADB") ??
            "Server=127.0.0.1;Port=3306;User ID=dalletra;Password=dalletra";

        /// <summary>
        /// The same assembly-qualified name goes into DataSourceCategory and into the provider, so
        /// both load the same ADO.NET factory.
        /// </summary>
        public static readonly string FactoryTypeName = typeof(MySqlConnectorFactory).AssemblyQualifiedName;

        public MariaDbFixture()
        {
            // Twelve hex digits from a fresh GUID keep the names of concurrent or repeated runs
            // apart. The names are spliced into DDL unquoted, so they must stay plain identifiers.
            string suffix = Guid.NewGuid().ToString("N").Substring(0, 12);
            ConfigurationDatabase = "dalletra_cfg_" + suffix;
            DataDatabase = "dalletra_data_" + suffix;

            // The configuration database comes first because every insert below uses its
            // connection string.
            CreationResult = SqlConfigurationHelper.Create(ServerConnectionString, System.IO.Path.GetTempPath(), ConfigurationDatabase);
            DataConnectionString = new MySqlConnectionStringBuilder(ServerConnectionString) { Database = DataDatabase }.ConnectionString;

            // This uses the server connection, because DataConnectionString names a database that
            // does not exist until this statement runs.
            Execute(ServerConnectionString, "CREATE DATABASE " + DataDatabase);
            Execute(DataConnectionString, "CREATE TABLE Item (ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(50) NOT NULL, Price DECIMAL(10,2) NOT NULL)");
            // The category row must exist before the DataSource insert, which looks up its ID by
            // name.
            Execute(CreationResult.ConnectionString,
                "INSERT INTO DataSourceCategory (SourceTypeID, DataSourceCategoryName, DotNetFullTypeName) VALUES (1, 'MariaDB', @p0)", FactoryTypeName);
            Execute(CreationResult.ConnectionString,
                "INSERT INTO DataSource (DataSourceCategoryID, DataSourceName, InitialisationData) SELECT ID, 'Shop', @p0 FROM DataSourceCategory WHERE DataSourceCategoryName = 'MariaDB'", DataConnectionString);

            Provider = new SqlConfigurationProvider(FactoryTypeName) { ConnectionString = CreationResult.ConnectionString };
        }

        public DbCreationResult CreationResult { get; private set; }
        public string ConfigurationDatabase { get; private set; }
        public string DataDatabase { get; private set; }
        public string DataConnectionString { get; private set; }
        public SqlConfigurationProvider Provider { get; private set; }

        /// <summary>Adds an instruction on the Shop data source (once) with one statement.</summary>
        public void AddStatement(string instruction, SqlOperationType operation, bool isStoredProcedure, string sql,
            params Param[] parameters)
        {
            string cs = CreationResult.ConnectionString;
            // INSERT IGNORE lets repeated calls with the same instruction name go through without
            // failing on a duplicate. Each call still adds its own SqlInfo row.
            Execute(cs, "INSERT IGNORE INTO DataInstruction (DataSourceID, DataInstructionName) SELECT ID, @p0 FROM DataSource WHERE DataSourceName = 'Shop'", instruction);
            Execute(cs, "INSERT INTO SqlInfo (DataInstructionID, OperationTypeID, IsStoredProcedure, SqlText) SELECT di.ID, ot.ID, @p2, @p3 FROM DataInstruction di, OperationType ot WHERE di.DataInstructionName = @p0 AND ot.OperationTypeName = @p1",
                instruction, operation.ToString(), isStoredProcedure, sql);
            // Sequence numbers start at 1 and follow the order of the arguments.
            int sequence = 1;
            foreach (Param p in parameters)
            {
                // MAX(si.ID) attaches the parameters to the SqlInfo row this call just added. Out
                // parameters get a maximum size of 4 and others 0. A type or source name with no
                // match leaves its ID NULL.
                Execute(cs, "INSERT INTO Parameter (SqlInfoID, Sequence, ParameterName, DbTypeID, IsOut, OutParamMaxSize, SourceColumn, ParameterValueSourceID)" +
                    " SELECT MAX(si.ID), @p0, @p1, (SELECT ID FROM DbType WHERE DbTypeName = @p2), @p3, @p4, @p5, (SELECT ID FROM ParameterValueSource WHERE SourceName = @p6)" +
                    " FROM SqlInfo si INNER JOIN DataInstruction di ON di.ID = si.DataInstructionID WHERE di.DataInstructionName = @p7",
                    sequence++, p.Name, p.Type, p.IsOut, p.IsOut ? 4 : 0, p.SourceColumn, p.Source, instruction);
            }
        }

        public object Scalar(string sql, params object[] values)
        {
            using (var connection = new MySqlConnection(DataConnectionString))
            {
                connection.Open();
                using (DbCommand command = CreateCommand(connection, sql, values))
                {
                    return command.ExecuteScalar();
                }
            }
        }

        public void ExecuteOnData(string sql, params object[] values)
        {
            Execute(DataConnectionString, sql, values);
        }

        public static void Execute(string connectionString, string sql, params object[] values)
        {
            using (var connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                using (DbCommand command = CreateCommand(connection, sql, values))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        private static DbCommand CreateCommand(MySqlConnection connection, string sql, object[] values)
        {
            var command = new MySqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                // A plain null would leave the parameter without a value, so it is sent as DBNull.
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }

        /// <summary>
        /// IF EXISTS keeps disposal from throwing when a database is already gone.
        /// </summary>
        public void Dispose()
        {
            Execute(ServerConnectionString, "DROP DATABASE IF EXISTS " + ConfigurationDatabase);
            Execute(ServerConnectionString, "DROP DATABASE IF EXISTS " + DataDatabase);
        }

        /// <summary>
        /// Type and Source are names looked up in the DbType and ParameterValueSource tables, not
        /// IDs.
        /// </summary>
        public sealed class Param
        {
            public Param(string name, string type, string source = "Client", string sourceColumn = null, bool isOut = false)
            {
                Name = name;
                Type = type;
                Source = source;
                SourceColumn = sourceColumn;
                IsOut = isOut;
            }

            public string Name { get; private set; }
            public string Type { get; private set; }
            public string Source { get; private set; }
            public string SourceColumn { get; private set; }
            public bool IsOut { get; private set; }
        }
    }
}
