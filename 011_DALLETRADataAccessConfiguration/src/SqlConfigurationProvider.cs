using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using DALLETRA.DataAccess;

namespace DALLETRA.DataAccessConfiguration
{
    /// <summary>
    /// Reads data instructions, their data sources, SQL and parameters from a configuration
    /// database on a server (see <see cref="SqlConfigurationHelper"/>).
    /// </summary>
    /// <remarks>
    /// Only the connection string and the provider factory's type name are kept, so instances
    /// serialize with the project; every lookup opens its own connection.
    /// </remarks>
    [Serializable]
    public sealed class SqlConfigurationProvider : IConfigurationProvider
    {
        #region Fields
        /// <summary>
        /// Set through the property after construction. Until it holds a non-empty string,
        /// Initialised is false.
        /// </summary>
        private string m_connectionString;
        private string m_providerFactoryTypeName;

        private static readonly string s_instructionInfoQuery =
            "SELECT st.IsDatabase, dsc.DotNetFullTypeName, ds.InitialisationData FROM DataInstruction di" +
            " INNER JOIN DataSource ds ON ds.ID = di.DataSourceID" +
            " INNER JOIN DataSourceCategory dsc ON dsc.ID = ds.DataSourceCategoryID" +
            " INNER JOIN SourceType st ON st.ID = dsc.SourceTypeID" +
            " WHERE di.DataInstructionName = @p0";

        /// <summary>
        /// This query ends in its WHERE clause with no ORDER BY, because ReadSqlHeaders appends
        /// either an AND on the instruction name or an ORDER BY.
        /// </summary>
        private static readonly string s_sqlInfoQuery =
            "SELECT si.ID, si.IsStoredProcedure, si.SqlText, di.DataInstructionName FROM SqlInfo si" +
            " INNER JOIN DataInstruction di ON di.ID = si.DataInstructionID" +
            " INNER JOIN OperationType ot ON ot.ID = si.OperationTypeID" +
            " WHERE ot.OperationTypeName = @p0";

        /// <summary>
        /// Ordered by Sequence, so the returned parameters keep their configured order.
        /// </summary>
        private static readonly string s_parameterQuery =
            "SELECT p.ParameterName, dt.DbTypeName, p.IsOut, p.OutParamMaxSize, p.SourceColumn, pvs.SourceName FROM Parameter p" +
            " INNER JOIN DbType dt ON dt.ID = p.DbTypeID" +
            " INNER JOIN ParameterValueSource pvs ON pvs.ID = p.ParameterValueSourceID" +
            " WHERE p.SqlInfoID = @p0 ORDER BY p.Sequence";
        #endregion

        public SqlConfigurationProvider(string providerFactoryTypeName)
        {
            m_providerFactoryTypeName = providerFactoryTypeName;
        }

        #region Properties
        /// <summary>
        /// The connection string to the configuration database.
        /// </summary>
        public string ConnectionString
        {
            get { return m_connectionString; }
            set { m_connectionString = value; }
        }

        /// <summary>
        /// The assembly qualified name of the configuration database's provider factory.
        /// </summary>
        public string ProviderFactoryTypeName
        {
            get { return m_providerFactoryTypeName; }
        }
        #endregion

        #region IConfigurationProvider Members
        public bool Initialised
        {
            get
            {
                // Only checks that a connection string is present and that the factory type
                // resolves. No connection is opened, so a bad connection string shows up later as
                // an Error status.
                return !string.IsNullOrEmpty(m_connectionString) &&
                    SqlConfigurationHelper.GetProviderFactory(m_providerFactoryTypeName) != null;
            }
        }

        public IDataInstructionInfo GetDataInstructionInfo(string instructionName)
        {
            DataInstructionInfo info = new DataInstructionInfo();
            try
            {
                using (DbConnection connection = OpenConnection())
                using (DbCommand command = SqlConfigurationHelper.CreateCommand(connection, s_instructionInfoQuery, instructionName))
                using (DbDataReader reader = command.ExecuteReader())
                {
                    // No row gives NoMatchFound and leaves the other properties at their defaults.
                    if (!reader.Read())
                    {
                        info.Status = ConfigurationStatus.NoMatchFound;
                    }
                    else
                    {
                        // Read through Convert so the flag may arrive as bit or integer. Any true
                        // value means Database and any false value means File.
                        info.Type = Convert.ToBoolean(reader.GetValue(0)) ? DataSourceType.Database : DataSourceType.File;
                        info.FullTypeName = reader.GetString(1);
                        info.InitialisationData = reader.GetString(2);
                        // A second matching row only changes the status: the first row's values
                        // are still returned with DuplicateEntries.
                        info.Status = reader.Read() ? ConfigurationStatus.DuplicateEntries : ConfigurationStatus.Ok;
                    }
                }
            }
            catch (DbException)
            {
                info.Status = ConfigurationStatus.Error;
            }

            return info;
        }

        public ISqlHeader GetSqlHeader(string instructionName, SqlOperationType operationType)
        {
            SqlHeader header = new SqlHeader();
            try
            {
                using (DbConnection connection = OpenConnection())
                {
                    SqlHeader[] headers = ReadSqlHeaders(connection, operationType, instructionName);
                    // Parameters are read only when exactly one header matches, on the same open
                    // connection.
                    if (headers.Length == 1)
                    {
                        header = headers[0];
                        header.Parameters = ReadParameters(connection, header.SqlInfoID);
                    }
                    else
                    {
                        // Zero matches give NoMatchFound and two or more give DuplicateEntries.
                        // The header is otherwise blank, with an empty Parameters array.
                        header.Status = headers.Length == 0 ? ConfigurationStatus.NoMatchFound : ConfigurationStatus.DuplicateEntries;
                    }
                }
            }
            catch (DbException)
            {
                // If ReadParameters fails after the header was taken, the returned header keeps
                // its SQL text but carries the Error status.
                header.Status = ConfigurationStatus.Error;
            }
            catch (ArgumentException)
            {
                // a DbType or value source name the enums do not hold
                header.Status = ConfigurationStatus.Error;
            }

            return header;
        }

        /// <summary>
        /// Every instruction with a Select statement, with the IN parameters a caller supplies.
        /// </summary>
        public IQueryInstructionInfo[] GetQueryInstructions(out bool failed)
        {
            // Filled as it goes, so on failure the instructions read before the error are still
            // returned, along with failed = true.
            List<IQueryInstructionInfo> instructions = new List<IQueryInstructionInfo>();
            failed = false;
            try
            {
                using (DbConnection connection = OpenConnection())
                {
                    // ReadSqlHeaders returns a finished array, so its reader is closed before
                    // ReadParameters opens another reader on the same connection.
                    foreach (SqlHeader header in ReadSqlHeaders(connection, SqlOperationType.Select, null))
                    {
                        instructions.Add(new QueryInstructionInfo
                        {
                            Name = header.InstructionName,
                            Parameters = ReadParameters(connection, header.SqlInfoID)
                                .Where(p => !p.IsOut)
                                .Select(p => new ParameterNameAndType(p.Name, p.Type))
                                .ToArray()
                        });
                    }
                }
            }
            catch (DbException)
            {
                failed = true;
            }
            catch (ArgumentException)
            {
                failed = true;
            }

            return instructions.ToArray();
        }
        #endregion

        #region Private Methods
        private DbConnection OpenConnection()
        {
            // Needs the factory to resolve, which is what Initialised checks. The caller owns the
            // returned open connection and disposes it.
            DbConnection connection = SqlConfigurationHelper.GetProviderFactory(m_providerFactoryTypeName).CreateConnection();
            connection.ConnectionString = m_connectionString;
            // If Open throws, the connection is disposed before the exception is rethrown, so
            // nothing is left behind.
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

        /// <summary>
        /// The headers of one operation type, of one instruction or, when instructionName is null,
        /// of every instruction in name order.
        /// </summary>
        private static SqlHeader[] ReadSqlHeaders(DbConnection connection, SqlOperationType operationType, string instructionName)
        {
            List<SqlHeader> headers = new List<SqlHeader>();
            // With Select and an instruction "A", the command ends "WHERE ot.OperationTypeName =
            // @p0 AND di.DataInstructionName = @p1" with values {"Select", "A"}.
            string query = instructionName == null ?
                s_sqlInfoQuery + " ORDER BY di.DataInstructionName" :
                s_sqlInfoQuery + " AND di.DataInstructionName = @p1";
            // The operation type is matched by its enum name, so OperationTypeName rows must spell
            // the enum member names.
            object[] values = instructionName == null ?
                new object[] { operationType.ToString() } :
                new object[] { operationType.ToString(), instructionName };

            using (DbCommand command = SqlConfigurationHelper.CreateCommand(connection, query, values))
            using (DbDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    headers.Add(new SqlHeader
                    {
                        SqlInfoID = Convert.ToInt32(reader.GetValue(0)),
                        IsStoredProcedure = Convert.ToBoolean(reader.GetValue(1)),
                        Text = reader.GetString(2),
                        InstructionName = reader.GetString(3)
                    });
                }
            }

            return headers.ToArray();
        }

        private static IParameter[] ReadParameters(DbConnection connection, int sqlInfoID)
        {
            List<IParameter> parameters = new List<IParameter>();
            using (DbCommand command = SqlConfigurationHelper.CreateCommand(connection, s_parameterQuery, sqlInfoID))
            using (DbDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    parameters.Add(new Parameter
                    {
                        Name = reader.GetString(0),
                        // names are matched ignoring case: the DbType table holds "Sbyte"
                        Type = (DbType)Enum.Parse(typeof(DbType), reader.GetString(1), true),
                        IsOut = Convert.ToBoolean(reader.GetValue(2)),
                        OutParamMaxSize = Convert.ToInt32(reader.GetValue(3)),
                        SourceColumn = reader.IsDBNull(4) ? null : reader.GetString(4),
                        ValueSource = (ParameterValueSource)Enum.Parse(typeof(ParameterValueSource), reader.GetString(5), true)
                    });
                }
            }

            return parameters.ToArray();
        }
        #endregion

        #region Private Classes
        private sealed class DataInstructionInfo : IDataInstructionInfo
        {
            public ConfigurationStatus Status { get; set; }
            public DataSourceType Type { get; set; }
            public string FullTypeName { get; set; }
            public string InitialisationData { get; set; }
        }

        private sealed class SqlHeader : ISqlHeader
        {
            public SqlHeader()
            {
                // Starting with an empty array means a header returned with NoMatchFound,
                // DuplicateEntries or Error never has null Parameters.
                Parameters = new IParameter[0];
            }

            public int SqlInfoID { get; set; }
            public string InstructionName { get; set; }
            public ConfigurationStatus Status { get; set; }
            public bool IsStoredProcedure { get; set; }
            public string Text { get; set; }
            public IParameter[] Parameters { get; set; }
        }

        private sealed class Parameter : IParameter
        {
            public string Name { get; set; }
            public DbType Type { get; set; }
            public bool IsOut { get; set; }
            public int OutParamMaxSize { get; set; }
            public string SourceColumn { get; set; }
            public ParameterValueSource ValueSource { get; set; }
        }

        private sealed class QueryInstructionInfo : IQueryInstructionInfo
        {
            public string Name { get; set; }
            public ParameterNameAndType[] Parameters { get; set; }
        }
        #endregion
    }
}
