using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using DALLETRA.Serialization;
using Xunit;

namespace DALLETRA.Serialization.Tests
{
    /// <summary>
    /// The short underlying type and the gap between values check that the raw enum value survives,
    /// not just its position.
    /// </summary>
    public enum Colour : short { Red = 1, Blue = 7 }

    [Serializable]
    public class Node
    {
        public string Name;
        public Node Parent;
        public List<Node> Children = new List<Node>();
        public Dictionary<string, Node> ByName = new Dictionary<string, Node>();
        public HashSet<string> Tags = new HashSet<string>();
        public Tuple<int, string> Pair;
        public Colour Colour;
        public decimal Price;
        public DateTime When;
        public Guid Id;
        public char Letter;
        public double Ratio;
        public object Nothing;
        public Money Cost;
        /// <summary>
        /// NonSerialized fields come back as their defaults, so Transient reads null after a round
        /// trip.
        /// </summary>
        [NonSerialized] public string Transient;
        /// <summary>
        /// Only OnDeserialized sets Hooked, so true on both root and child shows that the callback
        /// ran for every node.
        /// </summary>
        [NonSerialized] public bool Hooked;

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            Hooked = true;
        }
    }

    [Serializable]
    public sealed class Money : ISerializable
    {
        public Money(decimal amount) { Amount = amount; }

        /// <summary>
        /// The formatter rebuilds Money through this constructor from what GetObjectData stored, so
        /// both must use the same "amount" key.
        /// </summary>
        private Money(SerializationInfo info, StreamingContext context)
        {
            Amount = info.GetDecimal("amount");
        }

        public decimal Amount { get; private set; }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("amount", Amount);
        }
    }

    [Serializable]
    public class Plugged
    {
        public Action Plug;
        public Type Kind = typeof(Plugged);
        public int Hits;
        public void Hit() { Hits++; }
        /// <summary>
        /// The delegate is bound to this instance, so after a round trip it must call Hit on the
        /// copy.
        /// </summary>
        public Plugged() { Plug = Hit; }
    }

    public class NotSerializable
    {
    }

    [Serializable]
    public class VersionOne { public int A; }

    /// <summary>
    /// B is new but optional, so a stream written from VersionOne can still be read.
    /// </summary>
    [Serializable]
    public class VersionTwo { public int A; [OptionalField] public int B; }

    /// <summary>
    /// C is new and mandatory, so a stream written from VersionOne must fail to load.
    /// </summary>
    [Serializable]
    public class VersionThree { public int A; public int C; }

    /// <summary>Writes VersionOne under another name and reads a chosen type for it.</summary>
    sealed class RenamingBinder : SerializationBinder
    {
        public string WrittenName;
        public Type ReadType;

        public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            assemblyName = null;
            // Only VersionOne is given the written name.
            typeName = serializedType == typeof(VersionOne) ? WrittenName : null;
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            return typeName == WrittenName ? ReadType : null;
        }
    }

    public class SerializationTests
    {
        static readonly StreamingContext s_persistence = new StreamingContext(StreamingContextStates.Persistence);

        static Node CreateGraph()
        {
            // The UTC kind, the non-ASCII letter and the custom-serialised Money each round trip
            // through their own path.
            var root = new Node { Name = "root", Colour = Colour.Blue, Price = 12.34m, When = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc),
                Id = Guid.NewGuid(), Letter = 'é', Ratio = 0.25, Cost = new Money(9.5m), Transient = "gone", Pair = Tuple.Create(3, "three") };
            var child = new Node { Name = "child", Parent = root };
            root.Children.Add(child);
            // The child is added twice, and ByName holds root itself, so shared references and a
            // cycle must both survive.
            root.Children.Add(child);
            root.ByName["child"] = child;
            root.ByName["root"] = root;
            root.Tags.Add("a");
            root.Tags.Add("b");
            return root;
        }

        static void AssertEqualGraph(Node root)
        {
            Assert.Equal("root", root.Name);
            Assert.Equal(Colour.Blue, root.Colour);
            Assert.Equal(12.34m, root.Price);
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), root.When);
            Assert.Equal('é', root.Letter);
            Assert.Equal(0.25, root.Ratio);
            Assert.Null(root.Nothing);
            Assert.Equal(9.5m, root.Cost.Amount);
            Assert.Equal(Tuple.Create(3, "three"), root.Pair);
            Assert.Null(root.Transient);
            Assert.True(root.Hooked);

            var child = root.Children[0];
            // Same, not Equal: a shared child must stay one object after a round trip, not become
            // two copies.
            Assert.Same(child, root.Children[1]);
            Assert.Same(root, child.Parent);
            Assert.Same(child, root.ByName["child"]);
            Assert.Same(root, root.ByName["root"]);
            Assert.True(root.Tags.SetEquals(new[] { "a", "b" }));
            Assert.True(child.Hooked);
        }

        [Fact]
        public void GraphRoundTripsThroughBytes()
        {
            var graph = CreateGraph();

            var bytes = SerializationUtil.SerializeToBytes(graph, s_persistence);
            var copy = SerializationUtil.DeserializeFromBytes<Node>(bytes, s_persistence);

            AssertEqualGraph(copy);
            // Id is random per graph, so it is compared with the original here instead of inside
            // AssertEqualGraph.
            Assert.Equal(graph.Id, copy.Id);
        }

        [Fact]
        public void GraphRoundTripsThroughFileAndTextFileToo()
        {
            var path = Path.GetTempFileName();
            try
            {
                // FileSaver is given a formatter with the cross-platform surrogates, unlike the
                // bare formatter used for settings below.
                var formatter = new GenericNormalisingBinaryFormatter { Context = s_persistence, SurrogateSelector = new CrossPlatformSurrogateSelector() };
                FileSaver.Save(CreateGraph(), path, formatter);
                AssertEqualGraph(FileSaver.Load<Node>(path, formatter));

                // SaveString overwrites the same temp file that the graph was just written to.
                FileSaver.SaveString("{ \"a\": 1 }", path);
                Assert.Equal("{ \"a\": 1 }", FileSaver.LoadString(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void CloneCopiesGraphAndReportsFailure()
        {
            var graph = CreateGraph();

            var clone = SerializationUtil.Clone(graph);

            Assert.NotSame(graph, clone);
            AssertEqualGraph(clone);

            bool failed;
            // On failure Clone returns null, and the out overload sets failed to true.
            Assert.Null(SerializationUtil.Clone(new NotSerializable(), out failed));
            Assert.True(failed);
            string caption = null;
            // This overload hands its caption argument to the callback on failure.
            Assert.Null(SerializationUtil.Clone(new NotSerializable(), "Filter", c => caption = c));
            Assert.Equal("Filter", caption);
        }

        [Fact]
        public void WithoutSurrogatesSerializableInterfaceAndDeserializationCallbackRebuildDictionary()
        {
            // The settings stores use the formatter bare: Dictionary then goes through
            // ISerializable and is rebuilt by IDeserializationCallback.
            var formatter = new GenericNormalisingBinaryFormatter();
            var settings = new Dictionary<string, object> { { "key", new byte[] { 1, 2, 3 } }, { "n", 42L } };
            var stream = new MemoryStream();

            formatter.Serialize(stream, settings);
            stream.Position = 0;
            var copy = formatter.Deserialize<Dictionary<string, object>>(stream);

            Assert.Equal(new byte[] { 1, 2, 3 }, copy["key"]);
            Assert.Equal(42L, copy["n"]);
        }

        [Fact]
        public void ArraysOfSeveralRanksAndNullsRoundTrip()
        {
            var matrix = new int[2, 3] { { 1, 2, 3 }, { 4, 5, 6 } };
            var jagged = new[] { new[] { "x" }, null, new string[0] };
            var selfHolding = new object[2];
            // The array holds itself, so the copy must hold its own copy and not the original.
            selfHolding[0] = selfHolding;
            // The Node[1,1,2] array holds only nulls, so just its shape can be checked.
            var graph = new object[] { matrix, jagged, selfHolding, null, new Node[1, 1, 2] };

            var copy = SerializationUtil.Clone(graph);

            Assert.Equal(matrix, (int[,])copy[0]);
            Assert.Equal(jagged, (string[][])copy[1]);
            var selfCopy = (object[])copy[2];
            Assert.Same(selfCopy, selfCopy[0]);
            Assert.Null(selfCopy[1]);
            Assert.Null(copy[3]);
            // GetLength of ranks 0, 1 and 2 must give back 1, 1 and 2.
            Assert.Equal(new[] { 1, 1, 2 }, Enumerable.Range(0, 3).Select(((Node[,,])copy[4]).GetLength));
        }

        [Fact]
        public void RepeatedStringsAreStoredOnce()
        {
            var text = new string('x', 1000);
            var once = SerializationUtil.SerializeToBytes(new List<string> { text }, s_persistence);
            // These are 100 separate but equal strings. Even though each is a new object, all the
            // repeats together must add less than one more 1000-character string.
            var often = SerializationUtil.SerializeToBytes(Enumerable.Range(0, 100).Select(i => new string('x', 1000)).ToList(), s_persistence);

            Assert.True(often.Length < once.Length + 1000, "each repeat costs less than a string");
            Assert.Equal(100, SerializationUtil.DeserializeFromBytes<List<string>>(often, s_persistence).Count(s => s == text));
        }

        [Fact]
        public void TypeMissingOnLoadOrLackingMandatoryFieldFails()
        {
            var stream = new MemoryStream();
            var binder = new RenamingBinder { WrittenName = "Nowhere.Missing" };
            // VersionOne is written under a type name that no assembly has, so a reader with no
            // binder cannot resolve it.
            new GenericNormalisingBinaryFormatter { Binder = binder }.Serialize(stream, new VersionOne { A = 5 });
            var bytes = stream.ToArray();

            var reader = new GenericNormalisingBinaryFormatter();
            Assert.Throws<SerializationException>(() => reader.Deserialize<object>(new MemoryStream(bytes)));

            // An added [OptionalField] may be missing from the stream; an added mandatory one may not.
            reader.Binder = new RenamingBinder { WrittenName = "Nowhere.Missing", ReadType = typeof(VersionTwo) };
            // B is absent from the stream, but [OptionalField] lets the load succeed and A still
            // reads 5.
            Assert.Equal(5, reader.Deserialize<VersionTwo>(new MemoryStream(bytes)).A);
            reader.Binder = new RenamingBinder { WrittenName = "Nowhere.Missing", ReadType = typeof(VersionThree) };
            Assert.Throws<SerializationException>(() => reader.Deserialize<VersionThree>(new MemoryStream(bytes)));
        }
    
        [Fact]
        public void DelegatesAndTypesComeBackThroughTheirObjectReferences()
        {
            // Delegates and types write a stand-in (IObjectReference) in place of themselves.
            var remoting = new StreamingContext(StreamingContextStates.Remoting);
            // The Remoting context is used both when writing and when reading.
            var copy = SerializationUtil.DeserializeFromBytes<Plugged>(SerializationUtil.SerializeToBytes(new Plugged(), remoting), remoting);

            copy.Plug();
            Assert.Equal(1, copy.Hits);
            Assert.Equal(typeof(Plugged), copy.Kind);
        }
    }
}
