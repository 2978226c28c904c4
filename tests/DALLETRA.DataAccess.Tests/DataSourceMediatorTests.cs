using System;
using System.Data;
using System.Linq;
using Xunit;
using P = DALLETRA.DataAccess.Tests.MariaDbFixture.Param;

namespace DALLETRA.DataAccess.Tests
{
    /// <summary>The Shop instructions, configured once in a configuration database.</summary>
    public sealed class ShopFixture : MariaDbFixture
    {
        public ShopFixture()
        {
            // @minPrice has no source column, so its value comes from the client.
            AddStatement("ItemsAbove", SqlOperationType.Select, false,
                "SELECT ID, Name, Price FROM Item WHERE Price > @minPrice ORDER BY ID", new P("@minPrice", "Decimal"));

            // ItemsUpdate has one statement per row state; "Current" and "Original" choose which
            // version of a row column fills the parameter.
            AddStatement("ItemsUpdate", SqlOperationType.Insert, false, "INSERT INTO Item (Name, Price) VALUES (@name, @price)",
                new P("@name", "String", "Current", "Name"), new P("@price", "Decimal", "Current", "Price"));
            // The ID comes from the original row, so the update matches the row as it was loaded.
            AddStatement("ItemsUpdate", SqlOperationType.Update, false, "UPDATE Item SET Name = @name, Price = @price WHERE ID = @id",
                new P("@name", "String", "Current", "Name"), new P("@price", "Decimal", "Current", "Price"), new P("@id", "Int32", "Original", "ID"));
            AddStatement("ItemsUpdate", SqlOperationType.Delete, false, "DELETE FROM Item WHERE ID = @id",
                new P("@id", "Int32", "Original", "ID"));

            AddStatement("AddItem", SqlOperationType.Insert, false, "INSERT INTO Item (Name, Price) VALUES (@name, @price)",
                new P("@name", "String"), new P("@price", "Decimal"));
            // The Missing table does not exist, so this statement fails only when it runs.
            AddStatement("AddToMissingTable", SqlOperationType.Insert, false, "INSERT INTO Missing (Name) VALUES (@name)",
                new P("@name", "String"));

            // The OUT parameter sits between the two IN parameters.
            ExecuteOnData("CREATE PROCEDURE ItemsBetween(IN minPrice DECIMAL(10,2), OUT total INT, IN maxPrice DECIMAL(10,2)) " +
                "BEGIN SELECT COUNT(*) INTO total FROM Item; SELECT ID, Name, Price FROM Item WHERE Price BETWEEN minPrice AND maxPrice ORDER BY ID; END");
            // Parameters follow the procedure's order; the OUT parameter takes no client value, so
            // two client values fill minPrice and maxPrice.
            AddStatement("ItemsBetween", SqlOperationType.Select, true, "ItemsBetween",
                new P("minPrice", "Decimal"), new P("total", "Int32", isOut: true), new P("maxPrice", "Decimal"));

            // This statement is configured correctly but fails when it runs.
            AddStatement("BrokenSelect", SqlOperationType.Select, false, "SELECT * FROM Missing");
            // @price is bound to a row column, so client values do not fit it.
            AddStatement("ItemsByRowPrice", SqlOperationType.Select, false,
                "SELECT * FROM Item WHERE Price = @price", new P("@price", "Decimal", "Current", "Price"));
        }
    }

    public class DataSourceMediatorTests : IClassFixture<ShopFixture>
    {
        private readonly ShopFixture m_db;
        private readonly DataSourceMediator m_mediator;

        public DataSourceMediatorTests(ShopFixture db)
        {
            m_db = db;
            // The rows are reset before each test, so counts start at 3 with IDs in insert order.
            m_db.ExecuteOnData("DELETE FROM Item");
            m_db.ExecuteOnData("INSERT INTO Item (Name, Price) VALUES ('Pen', 1.50), ('Book', 12.00), ('Lamp', 30.00)");
            m_mediator = new DataSourceMediator(db.Provider);
        }

        private IDataRequestResult Run(TransactionLevel level, DataSet dataSet, params IDataInstruction[] instructions)
        {
            var request = new DataRequest { DataSet = dataSet, TransactionRequirement = level };
            foreach (IDataInstruction i in instructions)
                request.Add(i);
            return m_mediator.Execute(request);
        }

        private static string[] Names(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Select(r => (string)r["Name"]).ToArray();
        }

        private long ItemCount()
        {
            return Convert.ToInt64(m_db.Scalar("SELECT COUNT(*) FROM Item"));
        }

        [Fact]
        public void FillLoadsTheConfiguredQueryWithClientParameters()
        {
            IDataRequestResult result = Run(TransactionLevel.None, null,
                DataInstruction.CreateFillInstruction("ItemsAbove", new[] { "Items" }, new object[] { 5m }));

            Assert.True(result.Completed);
            // With 5, only Book (12) and Lamp (30) are above the minimum.
            Assert.Equal(new[] { "Book", "Lamp" }, Names(result.DataSet.Tables["Items"]));
        }

        [Fact]
        public void UpdateWritesInsertedChangedAndDeletedRowsBack()
        {
            // With 0, all three rows load in ID order: Pen, Book, Lamp.
            DataSet ds = Run(TransactionLevel.None, null,
                DataInstruction.CreateFillInstruction("ItemsAbove", new[] { "Items" }, new object[] { 0m })).DataSet;
            DataTable items = ds.Tables["Items"];
            items.Rows[0]["Price"] = 2.25m;                         // Pen changed
            items.Rows[1].Delete();                                  // Book deleted
            // The 0 ID is a placeholder; the insert statement does not use ID, so the database
            // assigns one.
            items.Rows.Add(0, "Desk", 99m);                          // Desk added

            IDataRequestResult result = Run(TransactionLevel.None, ds, DataInstruction.CreateUpdateInstruction("ItemsUpdate", "Items"));

            Assert.True(result.Completed);
            Assert.Equal(2.25m, Convert.ToDecimal(m_db.Scalar("SELECT Price FROM Item WHERE Name = 'Pen'")));
            Assert.Equal(0L, Convert.ToInt64(m_db.Scalar("SELECT COUNT(*) FROM Item WHERE Name = 'Book'")));
            Assert.Equal(99m, Convert.ToDecimal(m_db.Scalar("SELECT Price FROM Item WHERE Name = 'Desk'")));
        }

        [Fact]
        public void UpdateWithoutTableRunsEachCommandOnClientValues()
        {
            // With no table, each command runs once on the client values given here.
            IDataRequestResult result = Run(TransactionLevel.None, null,
                DataInstruction.CreateUpdateInstruction("AddItem", new object[] { "Cup", 3m }, null, null));

            Assert.True(result.Completed);
            Assert.Equal(3m, Convert.ToDecimal(m_db.Scalar("SELECT Price FROM Item WHERE Name = 'Cup'")));
        }

        [Fact]
        public void StoredProcedureTakesInValuesAroundItsOutParameter()
        {
            IDataRequestResult result = Run(TransactionLevel.None, null,
                DataInstruction.CreateFillInstruction("ItemsBetween", new[] { "Items" }, new object[] { 1m, 20m }));

            Assert.True(result.Completed);
            // Pen (1.50) and Book (12) lie between 1 and 20; Lamp (30) does not.
            Assert.Equal(new[] { "Pen", "Book" }, Names(result.DataSet.Tables["Items"]));
        }

        [Fact]
        public void FailuresAreReportedPerInstruction()
        {
            // Statuses come back in instruction order, one for each instruction, even after
            // earlier failures.
            IDataRequestResult result = Run(TransactionLevel.None, null,
                DataInstruction.CreateFillInstruction("NoSuchInstruction", new[] { "A" }),
                DataInstruction.CreateFillInstruction("BrokenSelect", new[] { "B" }),
                DataInstruction.CreateFillInstruction("ItemsAbove", new[] { "C" }),                 // value missing
                DataInstruction.CreateFillInstruction("ItemsByRowPrice", new[] { "D" }, new object[] { 1m }),
                DataInstruction.CreateUpdateInstruction("ItemsUpdate", "NotInDataSet"));

            // A single failed instruction makes the whole request incomplete.
            Assert.False(result.Completed);
            Assert.Equal(
                new[]
                {
                    InstructionStatus.ConfigurationProblem, InstructionStatus.Error, InstructionStatus.ParameterMismatch,
                    InstructionStatus.ParameterMismatch, InstructionStatus.MissingTable
                },
                result.Statuses.Select(s => s.Status).ToArray());
        }

        [Fact]
        public void TransactionLevelsDecideWhatIsKeptWhenAnInstructionFails()
        {
            IDataInstruction add = DataInstruction.CreateUpdateInstruction("AddItem", new object[] { "Cup", 3m }, null, null);
            IDataInstruction broken = DataInstruction.CreateUpdateInstruction("AddToMissingTable", new object[] { "X" }, null, null);

            // no transaction: the first insert stays
            Assert.False(Run(TransactionLevel.None, null, add, broken).Completed);
            // Three seeded rows plus Cup make 4.
            Assert.Equal(4L, ItemCount());

            // no distributed transaction here: nothing runs
            IDataRequestResult distributed = Run(TransactionLevel.DistributedOnly, null, add);
            // Nothing runs, and the failure is reported as one status on the only instruction.
            Assert.Equal(InstructionStatus.DistributedTransactionUnavailable, distributed.Statuses.Single().Status);
            Assert.Equal(4L, ItemCount());

            // per data source transaction: rolled back on failure, committed on success
            Assert.False(Run(TransactionLevel.DistributedOrIndividual, null, add, broken).Completed);
            // The broken insert rolls back Cup, so the count stays at 4.
            Assert.Equal(4L, ItemCount());
            Assert.True(Run(TransactionLevel.DistributedOrIndividual, null, add, add).Completed);
            // Both inserts commit: 4 + 2 = 6.
            Assert.Equal(6L, ItemCount());
        }
    }
}
