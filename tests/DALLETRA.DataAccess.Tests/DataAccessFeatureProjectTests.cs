using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Features;
using DALLETRA.TransformFramework.Features.Collections;
using DALLETRA.TransformFramework.Features.DataAccess;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Features.Synchronisation;
using DALLETRA.TransformFramework.Server;
using Xunit;
using DataRowCollection = DALLETRA.TransformFramework.Features.DataAccess.DataRowCollection;

namespace DALLETRA.DataAccess.Tests
{
    /// <summary>
    /// The data-access features joined in a project as the editor joins them, sent as bytes and run
    /// as the project controller runs it, against the Shop instructions.
    /// </summary>
    public class DataAccessFeatureProjectTests : IClassFixture<ShopFixture>
    {
        private readonly ShopFixture m_db;

        public DataAccessFeatureProjectTests(ShopFixture db)
        {
            // xUnit creates a new instance for every test, so the three rows are reset before each
            // one, with IDs in insert order.
            m_db = db;
            m_db.ExecuteOnData("DELETE FROM Item");
            m_db.ExecuteOnData("INSERT INTO Item (Name, Price) VALUES ('Pen', 1.50), ('Book', 12.00), ('Lamp', 30.00)");
        }

        /// <summary>
        /// The exit type is always IDataRequestResult; only the entry type varies.
        /// </summary>
        private static DataProject<TIn, IDataRequestResult> Project<TIn>(params IFeature[] features)
        {
            var project = new DataProject<TIn, IDataRequestResult>("P");
            foreach (IFeature feature in features)
                project.Add(feature);
            return project;
        }

        /// <summary>
        /// One socket can feed several plugs, and every connection is asserted with a message
        /// naming the link.
        /// </summary>
        private static void Join(IFeature from, string socket, IFeature to, params string[] plugs)
        {
            foreach (string plug in plugs)
                Assert.True(from.GetSocket(socket).Connect(to.GetPlug(plug)), from.Name + "." + socket + " -> " + to.Name + "." + plug);
        }

        private static IDataRequestResult Run<TIn>(DataProject<TIn, IDataRequestResult> project, TIn input)
        {
            var context = new StreamingContext(StreamingContextStates.Remoting);
            // The project runs from a copy serialized with a Remoting context, so every feature
            // and connection must survive that trip.
            var loaded = (DataProject<TIn, IDataRequestResult>)SerializationUtil.DeserializeFromBytes<IProject>(
                SerializationUtil.SerializeToBytes<IProject>(project, context), context);
            loaded.PrepareForExecution();
            loaded.Enabled = true;
            // The coordinator must be running before data enters the project.
            ThreadCoordinator.GetCoordinator().Start();
            IDataRequestResult result = null;
            // The handler catches what reaches the exit point; result stays null if nothing
            // arrives there.
            using (new SocketDataHandler<IDataRequestResult>(loaded.ExitPoint, r => result = r))
            {
                loaded.IsRunning = true;
                ((IDataPlug<TIn>)loaded.EntryPoint).Receive(input);
                loaded.IsRunning = false;
            }
            return result;
        }

        private string[] ItemNames()
        {
            // Names come back in ID order, joined by commas, which is why they can be split here.
            return m_db.Scalar("SELECT GROUP_CONCAT(Name ORDER BY ID) FROM Item").ToString().Split(',');
        }

        /// <summary>
        /// Entry price -> DatabaseQuery -> table "Result" by name -> each row deleted -> coupled
        /// update instruction with the DataSet -> DataSource -> exit.
        /// </summary>
        [Fact]
        public void QueriedRowsDeletedInTheProjectAreWrittenBackByTheDataSource()
        {
            var query = new DatabaseQuery("Query") { ConfigurationProvider = m_db.Provider, SelectedOperation = "ItemsAbove" };
            var tableName = new EditableGate<string>("TableName") { Data = "Result" };
            var extractor = new DataTableExtractor("Extractor");
            var rows = new DataRowCollection("Rows");
            var deleter = new RowDeleter("Deleter");
            var update = new CoupledUpdateInstruction("Update") { InstructionName = "ItemsUpdate", TableName = "Result" };
            var builder = new DataRequestBuilder("Builder");
            var source = new DataSource("Source") { ConfigurationProvider = m_db.Provider };
            var project = Project<decimal>(query, tableName, extractor, rows, deleter, update, builder, source);

            // The decimal plug is the query's minimum price parameter and is found by its type.
            IPlug minPrice = query.GetPlugs().Single(p => p.DataType == typeof(decimal));
            Assert.True(project.Input.Connect(minPrice));
            // The same entry value also triggers the query's Request.
            Assert.True(project.Input.Connect(query.GetPlug("Request")));
            Join(query, "Result", builder, "DataSet");
            Join(query, "Result", extractor, "DataSet");
            // The query result also triggers the gate, which sends "Result" so that the extractor
            // picks that table by name.
            Join(query, "Result", tableName, "Trigger");
            Join(tableName, "DataOut", extractor, "GetTableByName");
            // The table both fills the collection and asks it for the first row.
            Join(extractor, "Table", rows, "Set", "GetNext");
            Join(rows, "NextItem", deleter, "Delete");
            // Each delivered row asks for the next one, so every row is deleted in turn until
            // EndOfSet.
            Join(rows, "NextItem", rows, "GetNext");
            // The update instruction is created only at EndOfSet, after all deletions are made on
            // the DataSet.
            Join(rows, "EndOfSet", update, "Create");
            // Adding the instruction and then creating makes the builder emit a request with the
            // query's DataSet.
            Join(update, "Instruction", builder, "AddInstruction", "Create");
            Join(builder, "Output", source, "Request");
            Assert.True(source.GetSocket("Result").Connect(project.Output));

            // With 5, Book (12) and Lamp (30) are queried and deleted; Pen (1.50) stays.
            IDataRequestResult result = Run(project, 5m);

            Assert.True(result.Completed);
            Assert.Equal(new[] { "Pen" }, ItemNames());
        }

        /// <summary>
        /// Entry values -> uncoupled insert and a fill instruction (set in the property grid) -> one
        /// request -> DataSource -> exit.
        /// </summary>
        [Fact]
        public void InsertAndFillInstructionsRunInOneRequestInTheProject()
        {
            var insert = new UncoupledUpdateInstruction("Insert") { InstructionName = "AddItem" };
            var fill = new FillInstruction("Fill") { InstructionName = "ItemsAbove" };
            // The collections are read, changed and assigned back, as the property grid does after
            // an edit.
            ItemCollection names = fill.TableNames, values = fill.ParameterValues;
            names.Items = new object[] { "Items" };
            values.Items = new object[] { 2m };
            fill.TableNames = names;
            fill.ParameterValues = values;
            var builder = new DataRequestBuilder("Builder");
            var source = new DataSource("Source") { ConfigurationProvider = m_db.Provider };
            var project = Project<object[]>(insert, fill, builder, source);

            // The one entry array serves as the insert's parameter values and as the Create
            // trigger for the insert, the fill and the builder.
            foreach (IPlug plug in new[] { insert.GetPlug("InsertParamValues"), insert.GetPlug("Create"), fill.GetPlug("Create"), builder.GetPlug("Create") })
                Assert.True(project.Input.Connect(plug), plug.Name);
            Join(insert, "Instruction", builder, "AddInstruction");
            Join(fill, "Instruction", builder, "AddInstruction");
            Join(builder, "Output", source, "Request");
            Assert.True(source.GetSocket("Result").Connect(project.Output));

            // The fill returns items priced above 2: Book, Lamp and the newly inserted Cup (3);
            // Pen (1.50) is left out.
            IDataRequestResult result = Run(project, new object[] { "Cup", 3m });

            Assert.True(result.Completed);
            Assert.Equal(new[] { "Book", "Lamp", "Cup" },
                result.DataSet.Tables["Items"].Rows.Cast<DataRow>().Select(r => (string)r["Name"]).ToArray());
        }
    }
}
