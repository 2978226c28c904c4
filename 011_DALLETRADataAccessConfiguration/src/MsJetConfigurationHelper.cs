/*
 * Builds a new Jet or ACE database file for the data access configuration store through ADOX, then
 * fills its lookup tables. Create turns the engine choice and file name into an OLE DB connection
 * string and has an ADOX Catalog create the file. It then appends nine tables, whose columns and
 * indexes are built by the small General helpers, and inserts fixed rows over the catalog's active
 * connection. Each table is built fully in memory before it is appended, and rows are inserted
 * only after every table exists. A COM error becomes a DbCreationStatus, failures other than an
 * existing file are logged, and the connection is closed in a finally block.
 */
using System;
using System.Linq;
using System.IO;
using System.Data.OleDb;
using System.Data.Common;
using DALLETRA.Common;
using DALLETRA.Extensions;
using DALLETRA.LoggingApplicationBlockHelper;
using DALLETRA.DataAccess;

using ADODB;
using ADOX;
using DALLETRA.Resources;
using DataTypeEnum = global::ADOX.DataTypeEnum;


namespace DALLETRA.DataAccessConfiguration
{
    /// <summary>
    /// Defines methods which may be used by the UX layer and which encapsulates
    /// the intricacies of data access layer database engine independent user
    /// configurations.
    /// </summary>
    /// <remarks>
    /// Microsoft Access is an example of a database engine independent data
    /// store.  This class contains the code needed to create an Access data
    /// base and establish the configuration
    /// </remarks>
    public static class MsJetConfigurationHelper
    {
        #region Fields
        /// <summary>
        /// Extensions appended by FormatFileName: JetVersion.Jet4 gets s_mdb and every other value
        /// gets s_accdb.
        /// </summary>
        private static readonly string 
            s_mdb = ".mdb",
            s_accdb = ".accdb";
        #endregion

        #region Methods
        /// <summary>
        /// Creates an ADO/Jet database file.
        /// </summary>
        /// <param name="engineType">
        /// Determines if this database has the extension mdb or accdb.
        /// </param>
        /// <param name="path">
        /// The parent folder.
        /// </param>
        /// <param name="fileName">
        /// The database name.  The extension will be assigned based on the
        /// <paramref name="engineType"/> parameter.
        /// </param>
        /// <returns>
        /// Returns a connectiont string to the created file and a <see
        /// cref="DbCreationStatus"/> object indicating whether the database
        /// file was created or already existed.  The connection string
        /// returned does not contain the credentials for the database.  It
        /// just contains the specification to the file location and engine
        /// type.
        /// </returns>
        public static DbCreationResult Create(JetVersion engineType, string path, string fileName)
        {
            // These null checks come before FormatFileName, which calls EndsWith on fileName, and
            // before path reaches Path.Combine.
            ArgumentValidator.CheckForNullReference(path, "path");
            ArgumentValidator.CheckForNullReference(fileName, "fileName");
            
            // fileName is updated in place, so the data source and the failure log message both
            // use the name with its extension.
            FormatFileName(ref fileName, engineType);

            OleDbConnectionStringBuilder csb = new System.Data.OleDb.OleDbConnectionStringBuilder();

            // Only Jet4 is matched explicitly. ACE12 and any other value take the default branch,
            // which keeps the provider in step with the extension chosen by FormatFileName.
            switch (engineType)
            {
                case JetVersion.Jet4:
                    csb.Provider = "Microsoft.Jet.OLEDB.4.0";
                    // Engine Type goes into the connection string so catalog.Create writes the
                    // file format of the chosen engine. The numbers follow the labels in the
                    // trailing comments.
                    csb.Add("Jet OLEDB:Engine Type", 5); // JetDatabaseType.JET4
                    break;
                default:
                    csb.Provider = "Microsoft.ACE.OLEDB.12.0";
                    csb.Add("Jet OLEDB:Engine Type", 6); // JetDatabaseType.ACE12
                    break;
            }

            // For example, path "Data" and fileName "Config" with ACE12 give the data source
            // Data\Config.accdb.
            csb.DataSource = Path.Combine(path, fileName);

            // Captured before the try block, so the same string is returned whether creation
            // succeeds, finds an existing file or fails. It holds only the provider, engine type
            // and data source.
            string connectionString = csb.ConnectionString;
            // Stays Ok unless a COMException is caught. Other exception types are not caught here
            // and propagate after the finally block closes the connection.
            DbCreationStatus status = DbCreationStatus.Ok;
            Catalog catalog = new Catalog();
            try
            {
                // Creating the catalog makes the file and sets catalog.ActiveConnection, which
                // InsertRows and CloseConnection later read.
                catalog.Create(connectionString);

                // The tables must exist before InsertRows runs its INSERT statements against them.
                AddTables(catalog);

                InsertRows(catalog);

            }
            catch (System.Runtime.InteropServices.COMException exception)
            {
                // GetStatus recognises only the already-exists code. Every other code becomes
                // Unknown, which the caller receives alongside the same connection string.
                status = GetStatus(exception.ErrorCode);
                // An existing file is reported only through the returned status and is not logged.
                if (status == DbCreationStatus.DatabaseAlreadyExists)
                {
                    // not a failure
                }
                else
                {
                    string exceptionCompositeMessage = exception.GetCompositeExceptionMessage();
                    // The message joins path and fileName with a backslash and adds the composite
                    // exception text and the raw HRESULT from ErrorCode.
                    string message = string.Format("Failed to create database {0}\\{1}.  The error message is '{2}' and the error code is {3}.", path, fileName, exceptionCompositeMessage, exception.ErrorCode);

                    LabHelper.Write(message, "DataAccessConfig", 1, 1, System.Diagnostics.TraceEventType.Error);
                }
            }
            finally
            {
                // Runs after success and after failure, so a connection opened by catalog.Create
                // is closed before the result is returned.
                CloseConnection(catalog);
            }

            return new DbCreationResult(connectionString, status);
        }

        /// <summary>
        /// Maps a COM HRESULT to a creation status. It never returns Ok, because success is
        /// signalled by no exception being thrown.
        /// </summary>
        private static DbCreationStatus GetStatus(int errorCode)
        {
            DbCreationStatus ret;
            switch (errorCode)
            {
                // The cast is unchecked because the hex literal is larger than int.MaxValue, while
                // ErrorCode is a signed int.
                case unchecked((int)0x80040E17): // it already exists
                    ret = DbCreationStatus.DatabaseAlreadyExists;
                    break;
                default:
                    ret = DbCreationStatus.Unknown;
                    break;
            }
            return ret;
        }

        private static void CloseConnection(Catalog catalog)
        {
            // If Create failed before a connection was set, ActiveConnection is not an ADODB
            // Connection, the as cast yields null, and nothing is closed.
            Connection conn = catalog.ActiveConnection as Connection;
            if (conn != null)
            {
                // Errors from Close are swallowed, so they cannot replace the status or the
                // exception coming out of Create's try block.
                try
                {
                    conn.Close();
                }
                catch
                {
                    // the connection may not have ever been opened
                }
            }
        }
        #region AddTables
        #region Top Level
        /// <summary>
        /// Appending a table writes it to the file with its columns and indexes, so each
        /// Create*Table call must return a fully built table. Each lookup table is listed before
        /// the table that stores its ID, but the helpers create indexes only and no key constraints
        /// between tables.
        /// </summary>
        private static void AddTables(Catalog catalog)
        {
            global::ADOX.Tables tables = catalog.Tables;

            tables.Append(CreateSourceTypeTable(catalog));
            tables.Append(CreateDataSourceCategoryTable(catalog));
            tables.Append(CreateDataSourceTable(catalog));
            tables.Append(CreateDataInstructionTable(catalog));
            tables.Append(CreateOperationTypeTable(catalog));
            tables.Append(CreateSqlInfoTable(catalog));
            tables.Append(CreateDbTypeTable(catalog));
            tables.Append(CreateParameterValueSourceTable(catalog));
            tables.Append(CreateParameterTable(catalog));
        }
        #endregion

        #region Create Tables
        #region (SourceType)
        /// <summary>
        /// Every table builder below follows the same pattern. It creates an in-memory table, adds
        /// an autoincrement ID primary key, then adds the remaining columns and their indexes. The
        /// table reaches the file only when AddTables appends it.
        /// </summary>
        private static global::ADOX.Table CreateSourceTypeTable(Catalog catalog)
        {
            global::ADOX.Table sourceType = CreateTable("SourceType");

            global::ADOX.Columns sourceTypeColumns = sourceType.Columns;

            sourceTypeColumns.Append(CreateIDColumn(catalog, sourceType), DataTypeEnum.adVarWChar, 0);
            Column sourceTypeNameColumn = CreateColumn(catalog, "SourceTypeName", DataTypeEnum.adVarWChar, 50);
            // The index refers to the column by name, so it can be added before the column is
            // appended; both are in place when the table reaches the catalog. The unique index
            // means two rows named "Database" would be rejected.
            AddUniqueIndex(sourceTypeNameColumn.Name, sourceType, sourceTypeNameColumn);
            sourceTypeColumns.Append(sourceTypeNameColumn, DataTypeEnum.adVarWChar, 0);
            // Appended by name and type, so it bypasses CreateColumn and none of that method's
            // properties are set on it.
            sourceTypeColumns.Append("IsDatabase", DataTypeEnum.adBoolean, 0);

            return sourceType;
        }
        #endregion

        #region (DataSourceCategory)
        private static global::ADOX.Table CreateDataSourceCategoryTable(Catalog catalog)
        {
            global::ADOX.Table dataSourceCategory = CreateTable("DataSourceCategory");

            global::ADOX.Columns dataSourceCategoryColumns = dataSourceCategory.Columns;

            dataSourceCategoryColumns.Append(CreateIDColumn(catalog, dataSourceCategory), DataTypeEnum.adVarWChar, 0);
            
            // The default 1 is the ID given to "Database", the first row inserted by
            // InsertSourceTypeRows, when the counter starts at 1.
            dataSourceCategoryColumns.Append(CreateForeignKeyColumn(catalog, dataSourceCategory, "SourceTypeID", defaultValue: 1, description: TextResources.ColumnDescription_SourceTypeID), DataTypeEnum.adVarWChar, 0);

            // Unlike the other name columns, DataSourceCategoryName gets no unique index.
            dataSourceCategoryColumns.Append(CreateColumn(catalog, "DataSourceCategoryName", DataTypeEnum.adVarWChar, 50), DataTypeEnum.adVarWChar, 0);
            dataSourceCategoryColumns.Append(CreateColumn(catalog, "DotNetFullTypeName", DataTypeEnum.adVarWChar, 255), DataTypeEnum.adVarWChar, 0);

            return dataSourceCategory;
        }
        #endregion

        #region (DataSource)
        private static global::ADOX.Table CreateDataSourceTable(Catalog catalog)
        {
            global::ADOX.Table dataSource = CreateTable("DataSource");

            global::ADOX.Columns dataSourceColumns = dataSource.Columns;

            dataSourceColumns.Append(CreateIDColumn(catalog, dataSource), DataTypeEnum.adVarWChar, 0);
            
            // There is no default, and CreateColumn makes columns non-nullable, so every
            // DataSource row must supply a category ID.
            dataSourceColumns.Append(CreateForeignKeyColumn(catalog, dataSource, "DataSourceCategoryID", description: TextResources.ColumnDescription_DataSourceCategoryID), DataTypeEnum.adVarWChar, 0);

            Column nameColumn = CreateColumn(catalog, "DataSourceName", DataTypeEnum.adVarWChar, 50);
            AddUniqueIndex(nameColumn.Name, dataSource, nameColumn);
            dataSourceColumns.Append(nameColumn, DataTypeEnum.adVarWChar, 0);

            // A long text column. Its size of 0 sets no fixed length.
            dataSourceColumns.Append(CreateColumn(catalog, "InitialisationData", DataTypeEnum.adLongVarWChar), DataTypeEnum.adVarWChar, 0);

            return dataSource;
        }
        #endregion

        #region (DataInstruction)
        private static global::ADOX.Table CreateDataInstructionTable(Catalog catalog)
        {
            global::ADOX.Table dataInstruction = CreateTable("DataInstruction");

            global::ADOX.Columns dataInstructionColumns = dataInstruction.Columns;

            dataInstructionColumns.Append(CreateIDColumn(catalog, dataInstruction), DataTypeEnum.adVarWChar, 0);

            dataInstructionColumns.Append(CreateForeignKeyColumn(catalog, dataInstruction, "DataSourceID", description: TextResources.ColumnDescription_DataSourceID), DataTypeEnum.adVarWChar, 0);

            // Holds up to 255 characters and is unique across all data instructions.
            Column instructionNameColumn = CreateColumn(catalog, "DataInstructionName", DataTypeEnum.adVarWChar, 255);
            AddUniqueIndex(instructionNameColumn.Name, dataInstruction, instructionNameColumn);
            dataInstructionColumns.Append(instructionNameColumn, DataTypeEnum.adVarWChar, 0);

            return dataInstruction;
        }
        #endregion

        #region (OperationType)
        private static global::ADOX.Table CreateOperationTypeTable(Catalog catalog)
        {
            global::ADOX.Table operationType = CreateTable("OperationType");

            global::ADOX.Columns operationTypeColumns = operationType.Columns;
            
            operationTypeColumns.Append(CreateIDColumn(catalog, operationType), DataTypeEnum.adVarWChar, 0);

            // The limit of 10 characters fits the seeded names Select, Insert, Update and Delete,
            // which have 6 each.
            Column operationTypeNameColumn = CreateColumn(catalog, "OperationTypeName", DataTypeEnum.adVarWChar, 10);
            AddUniqueIndex(operationTypeNameColumn.Name, operationType, operationTypeNameColumn);
            operationTypeColumns.Append(operationTypeNameColumn, DataTypeEnum.adVarWChar, 0);

            return operationType;
        }
        #endregion

        #region (SqlInfo)
        private static global::ADOX.Table CreateSqlInfoTable(Catalog catalog)
        {
            global::ADOX.Table sqlInfo = CreateTable("SqlInfo");

            global::ADOX.Columns sqlInfoColumns = sqlInfo.Columns;

            sqlInfoColumns.Append(CreateIDColumn(catalog, sqlInfo), DataTypeEnum.adVarWChar, 0);

            sqlInfoColumns.Append(CreateForeignKeyColumn(catalog, sqlInfo, "DataInstructionID", description: TextResources.ColumnDescription_DataInstructionID), DataTypeEnum.adVarWChar, 0);
            // The default 1 is "Select", the first row inserted by InsertOperationTypeRows.
            sqlInfoColumns.Append(CreateForeignKeyColumn(catalog, sqlInfo, "OperationTypeID", defaultValue: 1, description: TextResources.ColumnDescription_OperationTypeID), DataTypeEnum.adVarWChar, 0);
            
            sqlInfoColumns.Append("IsStoredProcedure", DataTypeEnum.adBoolean, 0);
            
            // Long text that, under CreateColumn's defaults, is non-nullable and rejects
            // zero-length strings.
            Column sqlTextColumn = CreateColumn(catalog, "SqlText", DataTypeEnum.adLongVarWChar);

            sqlInfoColumns.Append(sqlTextColumn, DataTypeEnum.adVarWChar, 0);

            return sqlInfo;
        }
        #endregion

        #region (DbType)
        private static global::ADOX.Table CreateDbTypeTable(Catalog catalog)
        {
            global::ADOX.Table dbType = CreateTable("DbType");

            global::ADOX.Columns dbTypeColumns = dbType.Columns;

            dbTypeColumns.Append(CreateIDColumn(catalog, dbType), DataTypeEnum.adVarWChar, 0);

            // The limit of 30 characters fits the longest seeded name, AnsiStringFixedLength,
            // which has 21.
            Column dbTypeNameColumn = CreateColumn(catalog, "DbTypeName", DataTypeEnum.adVarWChar, 30);
            AddUniqueIndex(dbTypeNameColumn.Name, dbType, dbTypeNameColumn);
            dbTypeColumns.Append(dbTypeNameColumn, DataTypeEnum.adVarWChar, 0);

            return dbType;
        }
        #endregion

        #region (ParameterValueSource)
        private static global::ADOX.Table CreateParameterValueSourceTable(Catalog catalog)
        {
            global::ADOX.Table parameterValueSource = CreateTable("ParameterValueSource");

            global::ADOX.Columns parameterValueSourceColumns = parameterValueSource.Columns;

            parameterValueSourceColumns.Append(CreateIDColumn(catalog, parameterValueSource), DataTypeEnum.adVarWChar, 0);

            // The limit of 10 characters fits the seeded names, the longest of which is "Original"
            // with 8.
            Column parameterValueSourceNameColumn = CreateColumn(catalog, "SourceName", DataTypeEnum.adVarWChar, 10);
            AddUniqueIndex(parameterValueSourceNameColumn.Name, parameterValueSource, parameterValueSourceNameColumn);
            parameterValueSourceColumns.Append(parameterValueSourceNameColumn, DataTypeEnum.adVarWChar, 0);

            return parameterValueSource;
        }
        #endregion

        #region (Parameter)
        private static global::ADOX.Table CreateParameterTable(Catalog catalog)
        {
            global::ADOX.Table parameter = CreateTable("Parameter");

            global::ADOX.Columns parameterColumns = parameter.Columns;

            parameterColumns.Append(CreateIDColumn(catalog, parameter), DataTypeEnum.adVarWChar, 0);

            // Kept in a variable because it is also the first column of the composite unique index
            // below.
            Column sqlInfoIDColumn = CreateForeignKeyColumn(catalog, parameter, "SqlInfoID", description: TextResources.ColumnDescription_SqlInfoID);
            parameterColumns.Append(sqlInfoIDColumn, DataTypeEnum.adVarWChar, 0);
            
            // Built through CreateForeignKeyColumn, so Sequence is an indexed, non-null integer
            // with a default of 1.
            parameterColumns.Append(CreateForeignKeyColumn(catalog, parameter, "Sequence", defaultValue: 1), DataTypeEnum.adVarWChar, 0);
            Column parameterNameColumn = CreateColumn(catalog, "ParameterName", DataTypeEnum.adVarWChar, 255);
            // A parameter name may repeat across SqlInfo rows but only once per SqlInfoID. For
            // example, (5, "@id") inserted twice fails, while (5, "@id") and (6, "@id") both
            // succeed.
            AddUniqueIndex("AlternativePrimaryKey", parameter, sqlInfoIDColumn, parameterNameColumn);
            parameterColumns.Append(parameterNameColumn, DataTypeEnum.adVarWChar, 0);
            // The default 12 is the ID of Int32, the twelfth name inserted by InsertDbTypeRows,
            // where AnsiString is 1.
            parameterColumns.Append(CreateForeignKeyColumn(catalog, parameter, "DbTypeID", defaultValue: 12, description: TextResources.ColumnDescription_DbTypeID), DataTypeEnum.adVarWChar, 0);
            
            parameterColumns.Append("IsOut", DataTypeEnum.adBoolean, 0);
            // An integer with a default of 0 and no index, since it goes through CreateColumn
            // directly.
            parameterColumns.Append(sqlInfoIDColumn = CreateColumn(catalog, "OutParamMaxSize", DataTypeEnum.adInteger, defaultValue: 0, description: TextResources.ColumnDescription_OutParamMaxSize), DataTypeEnum.adVarWChar, 0);
            // SourceColumn is the only column in this table that accepts null and empty strings.
            parameterColumns.Append(CreateColumn(catalog, "SourceColumn", DataTypeEnum.adVarWChar, 255, isNullable: true, allowZeroLength: true, description: TextResources.ColumnDescription_SourceColumn), DataTypeEnum.adVarWChar, 0);
            // The default 1 is "Client", the first row inserted by InsertParameterValueSourceRows.
            parameterColumns.Append(CreateForeignKeyColumn(catalog, parameter, "ParameterValueSourceID", defaultValue: 1, description: TextResources.ColumnDescription_ParameterValueSourceID), DataTypeEnum.adVarWChar, 0);

            return parameter;
        }
        #endregion

        #endregion

        #region General
        /// <summary>
        /// Only the name is set here. The table is not part of the catalog until AddTables appends
        /// it.
        /// </summary>
        private static ADOX.Table CreateTable(string name)
        {
            global::ADOX.Table table = new global::ADOX.Table();

            table.Name = name;

            return table;
        }
        /// <summary>
        /// Every table gets an autoincrement integer ID as its single-column primary key, and that
        /// key's index is named "PrimaryKey".
        /// </summary>
        private static Column CreateIDColumn(Catalog catalog, ADOX.Table table)
        {
            Column idColumn = CreateColumn(catalog, "ID", DataTypeEnum.adInteger, autoIncrement: true);

            AddPrimaryKey(table, idColumn);

            return idColumn;
        }

        /// <summary>
        /// Produces a non-null integer column with a non-unique index named after it, so lookups by
        /// that ID are indexed without requiring distinct values.
        /// </summary>
        private static Column CreateForeignKeyColumn(Catalog catalog, ADOX.Table table, string name, object defaultValue = null, string description = null)
        {
            Column foreignKey = CreateColumn(catalog, name, DataTypeEnum.adInteger, defaultValue:defaultValue, description:description);

            AddNonUniqueIndex(foreignKey.Name, table, foreignKey);

            return foreignKey;
        }

        /// <summary>
        /// By default a column has size 0, no autoincrement, no nulls, no zero-length strings, and
        /// no default value or description.
        /// </summary>
        private static Column CreateColumn(
            Catalog catalog, 
            string name, 
            DataTypeEnum type, 
            int size = 0,
            bool autoIncrement = false, 
            bool isNullable = false, 
            bool allowZeroLength = false, 
            object defaultValue = null, 
            string description = null)
        {
            global::ADOX.Column column = new global::ADOX.Column();

            column.Name = name;
            column.Type = type;
            column.DefinedSize = size;
            // ParentCatalog is set before Properties is touched, because provider-specific
            // properties such as Autoincrement and Jet OLEDB:Allow Zero Length are reached through
            // the catalog's provider.
            column.ParentCatalog = catalog;

            column.Properties["Autoincrement"].Value = autoIncrement;
            column.Properties["Nullable"].Value = isNullable;
            column.Properties["Jet OLEDB:Allow Zero Length"].Value = allowZeroLength;
            // A null defaultValue or description is assigned as well, so every column built here
            // has both properties set.
            column.Properties["Default"].Value = defaultValue;
            column.Properties["Description"].Value = description;


            return column;
        }

        /// <summary>
        /// Only CreateIDColumn calls this, so each table has exactly one primary key, on ID.
        /// </summary>
        private static void AddPrimaryKey(ADOX.Table table, Column column)
        {
            Index index = new global::ADOX.Index();
            
            index.PrimaryKey = true;
            index.Name = "PrimaryKey";
            index.Columns.Append(column.Name);

            table.Indexes.Append(index);
        }

        private static void AddUniqueIndex(string indexName, ADOX.Table table, Column column, params Column[] otherColumns)
        {
            AddIndex(indexName, table, true, column, otherColumns);
        }
        private static void AddNonUniqueIndex(string indexName, ADOX.Table table, Column column, params Column[] otherColumns)
        {
            AddIndex(indexName, table, false, column, otherColumns);
        }
        /// <summary>
        /// Columns enter the index in order, first the given column and then otherColumns. For
        /// Parameter this means SqlInfoID then ParameterName; with no other columns the index
        /// covers one column.
        /// </summary>
        private static void AddIndex(string indexName, ADOX.Table table, bool unique, Column column, Column[] otherColumns)
        {
            Index index = new global::ADOX.Index();
            
            index.PrimaryKey = false;
            index.Unique = unique;
            index.Name = indexName;
            Columns indexColumns = index.Columns;
            indexColumns.Append(column.Name);
            foreach (Column otherColumn in otherColumns)
            {
                indexColumns.Append(otherColumn.Name);
            }
            table.Indexes.Append(index);
        }
        #endregion
        #endregion

        #region InsertRows
        /// <summary>
        /// The connection is the one catalog.Create set. The autoincrement IDs follow the order of
        /// each list, and the default values in the table builders depend on that order.
        /// </summary>
        private static void InsertRows(Catalog catalog)
        {
            Connection conn = catalog.ActiveConnection as Connection;

            InsertSourceTypeRows(conn);

            InsertDataSourceCategoryRows(conn);

            InsertOperationTypeRows(conn);

            InsertDbTypeRows(conn);

            InsertParameterValueSourceRows(conn);
        }

        private static void InsertSourceTypeRows(Connection conn)
        {
            object recordsAffected;
            // -1 and 0 are Jet's true and false for the Boolean column. They go into {1} without
            // quotes, so they are sent as numbers.
            string format = "INSERT INTO SourceType (SourceTypeName, IsDatabase) VALUES ('{0}', {1})";

            var sourceTypes = new[]
            {
                new 
                { 
                    SourceTypeName = "Database",
                    IsDatabase = "-1"
                },
                new 
                { 
                    SourceTypeName = "File",
                    IsDatabase = "0"
                }
            };

            foreach (var sourceType in sourceTypes)
            {
                // Runs one INSERT per entry. recordsAffected is needed for the out parameter but
                // is never read.
                conn.Execute(
                    string.Format(
                        format, 
                        sourceType.SourceTypeName,
                        sourceType.IsDatabase), 
                    out recordsAffected);
            }
        }
        private static void InsertDataSourceCategoryRows(Connection conn)
        {
            object recordsAffected;
            // Every category gets SourceTypeID 1, the Database row inserted just before. The
            // literals contain no single quotes, so they go into the quoted placeholders
            // unescaped.
            string format = "INSERT INTO DataSourceCategory (SourceTypeID, DataSourceCategoryName, DotNetFullTypeName) VALUES (1, '{0}', '{1}')";

            var categories = new[]
            {
                new
                {
                    DataSourceCategoryName = "Odbc",
                    DotNetFullTypeName = "System.Data.Odbc.OdbcFactory, System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"
                },
                new
                {
                    DataSourceCategoryName = "OleDb",
                    DotNetFullTypeName = "System.Data.OleDb.OleDbFactory, System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"
                },
                new
                {
                    DataSourceCategoryName = "Sql",
                    DotNetFullTypeName = "System.Data.SqlClient.SqlClientFactory, System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"
                },
                new
                {
                    DataSourceCategoryName = "Kdb+",
                    DotNetFullTypeName = "DALLETRA.KdbPlus.KdbClientFactory, DALLETRA.KdbPlus, Version=1.0.0.0, Culture=neutral, PublicKeyToken=1a7b80412aaac018"
                }
            };

            foreach (var category in categories)
            {
                conn.Execute(
                    string.Format(
                        format, 
                        category.DataSourceCategoryName,
                        category.DotNetFullTypeName
                        ), 
                    out recordsAffected);
            }
        }
        private static void InsertOperationTypeRows(Connection conn)
        {
            object recordsAffected;
            string format = "INSERT INTO OperationType (OperationTypeName) VALUES ('{0}')";

            // These names receive IDs 1 to 4 in this order, so the OperationTypeID default of 1
            // means Select.
            var operationTypes = new[]
            {
                "Select",
                "Insert",
                "Update",
                "Delete"
            };

            foreach (var operationType in operationTypes)
            {
                conn.Execute(
                    string.Format(
                        format,
                        operationType
                        ),
                    out recordsAffected);
            }
        }
        private static void InsertDbTypeRows(Connection conn)
        {
            object recordsAffected;
            string format = "INSERT INTO DbType (DbTypeName) VALUES ('{0}')";

            // IDs follow the list order from 1, which is why the DbTypeID default of 12 in the
            // Parameter table means Int32.
            var dbTypes = new[]
            {
                "AnsiString",
                "Binary",
                "Byte",
                "Boolean",
                "Currency",
                "Date",
                "DateTime",
                "Decimal",
                "Double",
                "Guid",
                "Int16",
                "Int32",
                "Int64",
                "Object",
                "Sbyte",
                "Single",
                "String",
                "Time",
                "UInt16",
                "UInt32",
                "UInt64",
                "VarNumeric",
                "AnsiStringFixedLength",
                "StringFixedLength",
                "Xml",
                "DateTime2",
                "DateTimeOffset"
            };

            foreach (var dbType in dbTypes)
            {
                conn.Execute(
                    string.Format(
                        format,
                        dbType
                        ),
                    out recordsAffected);
            }            
        }
        private static void InsertParameterValueSourceRows(Connection conn)
        {
            object recordsAffected;
            string format = "INSERT INTO ParameterValueSource (SourceName) VALUES ('{0}')";

            // "Client" gets ID 1, which is the default for Parameter.ParameterValueSourceID.
            var parameterValueSources = new[]
            {
                "Client",
                "Original",
                "Current",
                "None"
            };

            foreach (var parameterValueSource in parameterValueSources)
            {
                conn.Execute(
                    string.Format(
                        format,
                        parameterValueSource
                        ),
                    out recordsAffected);
            }  
        }
        #endregion

        /// <summary>
        /// Picks the same engine split as the provider switch in Create: .mdb for Jet4 and .accdb
        /// for everything else.
        /// </summary>
        private static void FormatFileName(ref string fileName, JetVersion engineType)
        {
            switch (engineType)
            {
                case JetVersion.Jet4:
                    FormatFileName(ref fileName, s_mdb);
                    break;
                default:
                    FormatFileName(ref fileName, s_accdb);
                    break;
            }
        }
        /// <summary>
        /// The suffix check ignores case. With ACE12, "Config" becomes "Config.accdb",
        /// "Config.ACCDB" is kept as it is, and "Config.mdb" becomes "Config.mdb.accdb".
        /// </summary>
        private static void FormatFileName(ref string fileName, string extension)
        {
            if (!fileName.EndsWith(extension, StringComparison.InvariantCultureIgnoreCase))
            {
                fileName += extension;
            }
        }
        #endregion
    }

    /// <summary>
    /// Pairs a data instruction name with its SqlOperationType in two public fields set by the
    /// constructor.
    /// </summary>
    internal struct DataInstructionOperation
    {
        public DataInstructionOperation(string instructionName, SqlOperationType type)
        {
            InstructionName = instructionName;
            Type = type;
        }

        public string InstructionName;
        public SqlOperationType Type;
    }
}
