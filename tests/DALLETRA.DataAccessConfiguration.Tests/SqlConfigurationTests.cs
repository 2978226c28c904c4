using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Data;
using System.Linq;
using DALLETRA.DataAccess;
using DALLETRA.DataAccess.Tests;
using MySqlConnector;
using Xunit;
using P = DALLETRA.DataAccess.Tests.MariaDbFixture.Param;

namespace DALLETRA.DataAccessConfiguration.Tests
{
    /// <summary>
    /// Every test in this class shares one fixture. Instructions added by one test stay visible to
    /// the others, so their names must not collide.
    /// </summary>
    public class SqlConfigurationTests : IClassFixture<MariaDbFixture>
    {
        private readonly MariaDbFixture m_db;

        public SqlConfigurationTests(MariaDbFixture db)
        {
            m_db = db;
        }

        /// <summary>
        /// This reads the configuration database, whereas the fixture's Scalar reads the data
        /// database.
        /// </summary>
        private object ConfigScalar(string sql)
        {
            using (var connection = new MySqlConnection(m_db.CreationResult.ConnectionString))
            {
                connection.Open();
                return new MySqlCommand(sql, connection).ExecuteScalar();
            }
        }

        [Fact]
        public void CreateBuildsTheNineTablesWithTheirSeedRowsOnce()
        {
            Assert.Equal(DbCreationStatus.Ok, m_db.CreationResult.Status);
            Assert.Equal(9L, Convert.ToInt64(ConfigScalar(
                "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME IN " +
                "('SourceType','DataSourceCategory','DataSource','DataInstruction','OperationType','SqlInfo','DbType','ParameterValueSource','Parameter')")));
            // The DbType seed order is fixed: 27 rows, with Int32 at ID 12.
            Assert.Equal("Int32", ConfigScalar("SELECT DbTypeName FROM DbType WHERE ID = 12"));
            Assert.Equal(27L, Convert.ToInt64(ConfigScalar("SELECT COUNT(*) FROM DbType")));
            Assert.Equal("Client,Original,Current,None", ConfigScalar("SELECT GROUP_CONCAT(SourceName ORDER BY ID) FROM ParameterValueSource"));
            Assert.Equal("Select,Insert,Update,Delete", ConfigScalar("SELECT GROUP_CONCAT(OperationTypeName ORDER BY ID) FROM OperationType"));
            Assert.Equal("Odbc,OleDb,Sql,Kdb+", ConfigScalar("SELECT GROUP_CONCAT(DataSourceCategoryName ORDER BY ID) FROM DataSourceCategory WHERE SourceTypeID = 1 AND ID <= 4"));

            // A second Create on an existing name reports DatabaseAlreadyExists instead of
            // rebuilding it.
            DbCreationResult again = SqlConfigurationHelper.Create(MariaDbFixture.ServerConnectionString, "", m_db.ConfigurationDatabase);
            Assert.Equal(DbCreationStatus.DatabaseAlreadyExists, again.Status);
        }

        [Fact]
        public void QueryInstructionsListSelectsWithTheirInParameterTypes()
        {
            // @count is an out parameter and should not appear in the listed query parameters. The
            // in parameters keep their sequence order.
            m_db.AddStatement("Q_Prices", SqlOperationType.Select, false, "SELECT * FROM Item WHERE Price > @min AND Name LIKE @name",
                new P("@min", "Decimal"), new P("@count", "Int32", isOut: true), new P("@name", "String"));
            m_db.AddStatement("Q_Insert", SqlOperationType.Insert, false, "INSERT INTO Item (Name) VALUES (@name)", new P("@name", "String"));

            bool failed;
            IQueryInstructionInfo[] queries = m_db.Provider.GetQueryInstructions(out failed);

            Assert.False(failed);
            IQueryInstructionInfo prices = queries.Single(q => q.Name == "Q_Prices");
            Assert.Equal(new[] { "@min:Decimal", "@name:String" }, prices.Parameters.Select(p => p.Name + ":" + p.Type).ToArray());
            // Only Select instructions count as queries.
            Assert.DoesNotContain(queries, q => q.Name == "Q_Insert");

            // An unreachable server gives an empty array with failed set, not an exception.
            Assert.True(new SqlConfigurationProvider(MariaDbFixture.FactoryTypeName) { ConnectionString = "Server=127.0.0.1;Port=1" }
                .GetQueryInstructions(out failed).Length == 0 && failed);
        }

        /// <summary>
        /// The template's setup finds this subscriber through the "SqlConnectionStringProvider"
        /// contract. A null Answer reports a cancelled prompt.
        /// </summary>
        [Export("SqlConnectionStringProvider", typeof(IConnectionStringProvider))]
        public sealed class AnsweringConnectionStringProvider : IConnectionStringProvider
        {
            public static string Answer;

            public ConnectionStringProviderResult GetConnectionString(string originalValue, string caption)
            {
                return new ConnectionStringProviderResult(Answer != null, Answer);
            }
        }

        [Fact]
        public void TheExportedTemplateMakesAProviderSetUpFromTheConnectionStringService()
        {
            var catalog = new AggregateCatalog(
                new AssemblyCatalog(typeof(SqlConfigurationProvider).Assembly),
                new TypeCatalog(typeof(AnsweringConnectionStringProvider)));
            using (var container = new CompositionContainer(catalog))
            {
                IConfigurationProviderTemplate template = container.GetExportedValues<IConfigurationProviderTemplate>()
                    .Single(t => t.ProviderType == typeof(SqlConfigurationProvider));
                Assert.Equal("SQL Data Store", template.Name);

                IConfigurationProvider provider = template.Create();
                Assert.False(provider.Initialised);

                // Answer is static, so each step sets it before calling Setup.
                AnsweringConnectionStringProvider.Answer = null;                       // cancelled
                Assert.False(template.Setup(provider));

                AnsweringConnectionStringProvider.Answer = m_db.CreationResult.ConnectionString;
                // Because of &&, Setup only runs if the template says providers need it.
                Assert.True(template.ProvidersRequireSetup && template.Setup(provider));
                Assert.True(provider.Initialised);
                // After setup, the provider queries the configuration database, and an unknown
                // instruction name yields NoMatchFound.
                Assert.Equal(ConfigurationStatus.NoMatchFound, provider.GetDataInstructionInfo("Nothing").Status);
            }
        }
    }
}
