using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using DALLETRA.Common;
using DALLETRA.Extensions;
using DALLETRA.LoggingApplicationBlockHelper;

namespace DALLETRA.DataAccessConfiguration
{
    /// <summary>
    /// Creates the data access configuration database, with the same tables and seed rows as <see
    /// cref="MsJetConfigurationHelper"/>, on the database server a connection string names.
    /// </summary>
    /// <remarks>
    /// The server is reached through the ADO.NET provider factory named by the appSetting
    /// "SqlConfigurationProviderFactory" (an assembly qualified type name), by default
    /// MySqlConnector's, for MariaDB/MySQL; the table definitions use that dialect.
    /// </remarks>
    public static class SqlConfigurationHelper
    {
        #region Fields
        private static readonly string s_defaultProviderFactoryTypeName =
            "MySqlConnector.MySqlConnectorFactory, MySqlConnector";

        // Same tables, columns, sizes, defaults and indexes as MsJetConfigurationHelper.AddTables.
        private static readonly string[] s_createTableStatements =
        {
            "CREATE TABLE SourceType (ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY, SourceTypeName VARCHAR(50) NOT NULL, IsDatabase BOOLEAN NOT NULL DEFAULT 0, UNIQUE INDEX SourceTypeName (SourceTypeName))",
            "CREATE TABLE DataSourceCategory (ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY, SourceTypeID INT NOT NULL DEFAULT 1, DataSourceCategoryName VARCHAR(50) NOT NULL, DotNetFullTypeName VARCHAR(255) NOT NULL, INDEX SourceTypeID (SourceTypeID))",
            "CREATE TABLE DataSource (ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY, DataSourceCategoryID INT NOT NULL, DataSourceName VARCHAR(50) NOT NULL, InitialisationData LONGTEXT NOT NULL, INDEX DataSourceCategoryID (DataSourceCategoryID), UNIQUE INDEX DataSourceName (DataSourceName))",
            "CREATE TABLE DataInstruction (ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY, DataSourceID INT NOT NULL, DataInstructionName VARCHAR(255) NOT NULL, INDEX DataSourceID (DataSourceID), UNIQUE INDEX DataInstructionName (DataInstructionName))",
            "CREATE TABLE OperationType (ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY, OperationTypeName VARCHAR(10) NOT NULL, UNIQUE INDEX OperationTypeName (OperationTypeName))",
            "CREATE TABLE SqlInfo (ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY, DataInstructionID INT NOT NULL, OperationTypeID INT NOT NULL DEFAULT 1, IsStoredProcedure BOOLEAN NOT NULL DEFAULT 0, SqlText LONGTEXT NOT NULL, INDEX DataInstructionID (DataInstructionID), INDEX OperationTypeID (OperationTypeID))",
            "CREATE TABLE DbType (ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY, DbTypeName VARCHAR(30) NOT NULL, UNIQUE INDEX DbTypeName (DbTypeName))",
            "CREATE TABLE ParameterValueSource (ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY, SourceName VARCHAR(10) NOT NULL, UNIQUE INDEX SourceName (SourceName))",
            "CREATE TABLE Parameter (ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY, SqlInfoID INT NOT NULL, Sequence INT NOT NULL DEFAULT 1, ParameterName VARCHAR(255) NOT NULL, DbTypeID INT NOT NULL DEFAULT 12, IsOut BOOLEAN NOT NULL DEFAULT 0, OutParamMaxSize INT NOT NULL DEFAULT 0, SourceColumn VARCHAR(255) NULL, ParameterValueSourceID INT NOT NULL DEFAULT 1, INDEX SqlInfoID (SqlInfoID), INDEX Sequence (Sequence), UNIQUE INDEX AlternativePrimaryKey (SqlInfoID, ParameterName), INDEX DbTypeID (DbTypeID), INDEX ParameterValueSourceID (ParameterValueSourceID))"
        };

        // The seed rows of MsJetConfigurationHelper.InsertRows; each row's ID is its 1-based position.
        private static readonly object[][] s_sourceTypeRows =
        {
            new object[] { "Database", true },
            new object[] { "File", false }
        };

        private static readonly object[][] s_dataSourceCategoryRows =
        {
            new object[] { "Odbc", "System.Data.Odbc.OdbcFactory, System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" },
            new object[] { "OleDb", "System.Data.OleDb.OleDbFactory, System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" },
            new object[] { "Sql", "System.Data.SqlClient.SqlClientFactory, System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" },
            new object[] { "Kdb+", "DALLETRA.KdbPlus.KdbClientFactory, DALLETRA.KdbPlus, Version=1.0.0.0, Culture=neutral, PublicKeyToken=1a7b80412aaac018" }
        };

        private static readonly string[] s_operationTypeNames = { "Select", "Insert", "Update", "Delete" };

        private static readonly string[] s_dbTypeNames =
        {
            "AnsiString", "Binary", "Byte", "Boolean", "Currency", "Date", "DateTime", "Decimal", "Double",
            "Guid", "Int16", "Int32", "Int64", "Object", "Sbyte", "Single", "String", "Time", "UInt16",
            "UInt32", "UInt64", "VarNumeric", "AnsiStringFixedLength", "StringFixedLength", "Xml",
            "DateTime2", "DateTimeOffset"
        };

        private static readonly string[] s_parameterValueSourceNames = { "Client", "Original", "Current", "None" };
        #endregion

        #region Methods
        /// <summary>
        /// Creates the configuration database on a server.
        /// </summary>
        /// <param name="connectionString">
        /// Names the server and the credentials to create the database with.
        /// </param>
        /// <param name="path">
        /// The folder chosen for the database. The server keeps its databases in its own data
        /// directory, so this is not passed on.
        /// </param>
        /// <param name="fileName">
        /// The name of the database to create.
        /// </param>
        /// <returns>
        /// The connection string to the new database, with the status telling whether it was
        /// created or already existed.
        /// </returns>
        public static DbCreationResult Create(string connectionString, string path, string fileName)
        {
            ArgumentValidator.CheckForNullReference(connectionString, "connectionString");
            ArgumentValidator.CheckForNullReference(fileName, "fileName");

            DbProviderFactory factory = GetProviderFactory(ProviderFactoryTypeName);
            if (factory == null)
            {
                LabHelper.Write(string.Format("Failed to create database {0}.  The provider factory {1} cannot be loaded.", fileName, ProviderFactoryTypeName), "DataAccessConfig", 1, 1, System.Diagnostics.TraceEventType.Error);
                return new DbCreationResult(connectionString, DbCreationStatus.Unknown);
            }

            DbConnectionStringBuilder csb = factory.CreateConnectionStringBuilder() ?? new DbConnectionStringBuilder();
            csb.ConnectionString = connectionString;
            csb["Database"] = fileName;
            string databaseConnectionString = csb.ConnectionString;

            DbCreationStatus status = DbCreationStatus.Ok;
            try
            {
                using (DbConnection connection = factory.CreateConnection())
                {
                    connection.ConnectionString = connectionString;
                    connection.Open();

                    if (Convert.ToInt32(ExecuteScalar(connection, "SELECT COUNT(*) FROM INFORMATION_SCHEMA.SCHEMATA WHERE SCHEMA_NAME = @p0", fileName)) > 0)
                    {
                        // An existing database is reported through the status; its contents are
                        // not checked.
                        status = DbCreationStatus.DatabaseAlreadyExists;
                    }
                    else
                    {
                        ExecuteNonQuery(connection, "CREATE DATABASE " + QuoteIdentifier(factory, fileName));
                        connection.ChangeDatabase(fileName);

                        foreach (string statement in s_createTableStatements)
                        {
                            ExecuteNonQuery(connection, statement);
                        }

                        InsertRows(connection);
                    }
                }
            }
            catch (DbException exception)
            {
                // A failure partway through leaves a partly built database and reports Unknown.
                status = DbCreationStatus.Unknown;
                string message = string.Format("Failed to create database {0}.  The error message is '{1}'.", fileName, exception.GetCompositeExceptionMessage());

                LabHelper.Write(message, "DataAccessConfig", 1, 1, System.Diagnostics.TraceEventType.Error);
            }

            return new DbCreationResult(databaseConnectionString, status);
        }

        /// <summary>
        /// The assembly qualified name of the provider factory of the configuration database server.
        /// </summary>
        internal static string ProviderFactoryTypeName
        {
            get
            {
                return ConfigurationManager.AppSettings["SqlConfigurationProviderFactory"] ?? s_defaultProviderFactoryTypeName;
            }
        }

        /// <summary>
        /// The factory's public static Instance field, else a new instance; null when the type
        /// cannot be loaded or is no DbProviderFactory.
        /// </summary>
        internal static DbProviderFactory GetProviderFactory(string typeName)
        {
            Type type = string.IsNullOrEmpty(typeName) ? null : Type.GetType(typeName, false);
            if (type == null || !typeof(DbProviderFactory).IsAssignableFrom(type))
            {
                return null;
            }

            System.Reflection.FieldInfo instance = type.GetField("Instance",
                System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
            if (instance != null)
            {
                return instance.GetValue(null) as DbProviderFactory;
            }

            return type.HasDefaultConstructor() ? (DbProviderFactory)Activator.CreateInstance(type) : null;
        }

        private static void InsertRows(DbConnection connection)
        {
            foreach (object[] row in s_sourceTypeRows)
            {
                ExecuteNonQuery(connection, "INSERT INTO SourceType (SourceTypeName, IsDatabase) VALUES (@p0, @p1)", row);
            }

            // SourceTypeID 1 is the "Database" row.
            foreach (object[] row in s_dataSourceCategoryRows)
            {
                ExecuteNonQuery(connection, "INSERT INTO DataSourceCategory (SourceTypeID, DataSourceCategoryName, DotNetFullTypeName) VALUES (1, @p0, @p1)", row);
            }

            foreach (string name in s_operationTypeNames)
            {
                ExecuteNonQuery(connection, "INSERT INTO OperationType (OperationTypeName) VALUES (@p0)", name);
            }

            foreach (string name in s_dbTypeNames)
            {
                ExecuteNonQuery(connection, "INSERT INTO DbType (DbTypeName) VALUES (@p0)", name);
            }

            foreach (string name in s_parameterValueSourceNames)
            {
                ExecuteNonQuery(connection, "INSERT INTO ParameterValueSource (SourceName) VALUES (@p0)", name);
            }
        }

        private static string QuoteIdentifier(DbProviderFactory factory, string identifier)
        {
            using (DbCommandBuilder builder = factory.CreateCommandBuilder())
            {
                return builder.QuoteIdentifier(identifier);
            }
        }

        private static int ExecuteNonQuery(DbConnection connection, string commandText, params object[] values)
        {
            using (DbCommand command = CreateCommand(connection, commandText, values))
            {
                return command.ExecuteNonQuery();
            }
        }

        private static object ExecuteScalar(DbConnection connection, string commandText, params object[] values)
        {
            using (DbCommand command = CreateCommand(connection, commandText, values))
            {
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// The values become the parameters @p0, @p1 and so on.
        /// </summary>
        internal static DbCommand CreateCommand(DbConnection connection, string commandText, params object[] values)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = commandText;
            for (int i = 0; i < values.Length; i++)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i;
                parameter.Value = values[i] ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }
        #endregion
    }
}
