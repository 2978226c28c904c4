using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using DALLETRA.Common;
using DALLETRA.Common.Extensions;
using Xunit;

namespace DALLETRA.Common.Tests
{
    public class NotSerializable { }

    public class AttachedPropertyTests
    {
        [Fact]
        public void AttachedPropertyIsSetReadAndCleared()
        {
            var target = new object();
            target.SetValue("Count", 5);
            // The same name with another type adds a second property; the int value 5 is kept.
            target.SetValue("Count", "five");

            Assert.Equal(5, target.GetValue<int>("Count"));
            Assert.Equal("five", target.GetValue<string>("Count"));
            var properties = target.GetProperties();
            // OrderBy puts false before true, so int comes first whatever order GetProperties
            // returns.
            Assert.Equal(new[] { typeof(int), typeof(string) }, properties.Select(p => p.Type).OrderBy(t => t == typeof(string)));
            Assert.All(properties, p => Assert.Equal("Count", p.Name));

            // Clearing applies to one type only; the string "Count" remains.
            target.ClearValue<int>("Count");
            Assert.False(target.HasValue<int>("Count"));
            Assert.True(target.HasValue<string>("Count"));
            Assert.Single(target.GetProperties());
        }

        [Fact]
        public void DataMuleKeepsSerializableValuesThroughBinarySerialization()
        {
            var mule = new DataMule();
            mule.SetValue("Name", "value");
            // This value cannot be serialized; the copy comes back without it instead of the
            // serialization failing.
            mule.SetValue("Lock", new NotSerializable());

            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, mule);
            stream.Position = 0;
            var copy = (DataMule)formatter.Deserialize(stream);

            Assert.Equal("value", copy.GetValue<string>("Name"));
            Assert.False(copy.HasValue<NotSerializable>("Lock"));
            Assert.Equal("value", mule.Clone().GetValue<string>("Name"));
        }
    }
}
