using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Extensions;
using Xunit;

namespace DALLETRA.Extensions.Tests
{
    /// <summary>
    /// In NamedIntKeyed&lt;TItem&gt;, TItem reaches Pair's second argument through two levels of
    /// base class.
    /// </summary>
    public class Pair<TFirst, TSecond> { }
    public class IntKeyed<TValue> : Pair<int, TValue> { }
    public class NamedIntKeyed<TItem> : IntKeyed<TItem> { }
    public interface IFoo<T> { }
    public class FooBase : IFoo<int> { }
    public class FooDerived : FooBase, IFoo<string> { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class MarkAttribute : Attribute { public string Name; }
    [Mark(Name = "a"), Mark(Name = "b")]
    public class Marked { }

    public class TypeExtensionsTests
    {
        [Fact]
        public void ConstraintsResolveThroughInterfaceAndBaseClass()
        {
            // List<T> implements IEnumerable<T>, so matching IEnumerable<int> binds T to int.
            var pairs = typeof(List<>).GetGenericTypeDefinitionConstraints(typeof(IEnumerable<int>));
            Assert.Equal(typeof(int), Assert.Single(pairs).ConstrainedType);
            Assert.Equal("T", pairs[0].GenericParameter.Name);

            // The base class fixes the first argument to int, leaving only TValue to bind.
            var basePairs = typeof(IntKeyed<>).GetGenericTypeDefinitionConstraints(typeof(Pair<int, string>));
            Assert.Equal(typeof(string), Assert.Single(basePairs).ConstrainedType);
        }

        [Fact]
        public void ConstraintsResolveThroughAGrandparentAndToAConstructedArgument()
        {
            var pairs = typeof(NamedIntKeyed<>).GetGenericTypeDefinitionConstraints(typeof(Pair<int, string>));
            Assert.Equal(typeof(string), Assert.Single(pairs).ConstrainedType);

            // The bound argument may itself be a constructed type.
            pairs = typeof(List<>).GetGenericTypeDefinitionConstraints(typeof(IEnumerable<List<int>>));
            Assert.Equal(typeof(List<int>), Assert.Single(pairs).ConstrainedType);
        }

        [Fact]
        public void ConflictingConcreteArgumentCannotResolve()
        {
            // The fixed int conflicts with string, and List<> has no IDictionary<,>. The
            // non-generic IList needs no binding and still resolves.
            Assert.False(typeof(IntKeyed<>).GenericTypeDefinitionCanResolveToType(typeof(Pair<string, string>)));
            Assert.False(typeof(List<>).GenericTypeDefinitionCanResolveToType(typeof(IDictionary<int, int>)));
            Assert.True(typeof(List<>).GenericTypeDefinitionCanResolveToType(typeof(System.Collections.IList)));
        }

        [Fact]
        public void NonDefinitionIsRejected()
        {
            // A closed type throws InvalidOperationException, and an open target type throws
            // ArgumentException.
            Assert.Throws<InvalidOperationException>(() => typeof(List<int>).GetGenericTypeDefinitionConstraints(typeof(IEnumerable<int>)));
            Assert.Throws<ArgumentException>(() => typeof(List<>).GetGenericTypeDefinitionConstraints(typeof(IEnumerable<>)));
        }

        [Fact]
        public void InterfaceArgumentsComeFromTheHighestAncestor()
        {
            // FooDerived implements IFoo<int> through FooBase and IFoo<string> itself, yet int is
            // expected.
            Assert.Equal(new[] { typeof(int) }, typeof(FooDerived).GetInterfaceGenericArguments(typeof(IFoo<>)));
            Type arg;
            // A failed lookup also sets the out argument to null.
            Assert.False(typeof(string).ImplementsSingleGenArgInterface(typeof(IFoo<>), out arg));
            Assert.Null(arg);
        }

        [Fact]
        public void DefaultValuesAndFriendlyNames()
        {
            Assert.Equal(0, typeof(int).GetDefaultValue());
            Assert.Null(typeof(string).GetDefaultValue());
            // A Nullable type's default renders as an empty string.
            Assert.Equal(string.Empty, typeof(int?).GetDefaultValueAsString());
            // Arguments are joined with " , ". Passing false drops their names but keeps the
            // separators.
            Assert.Equal("Dictionary<Int32 , String>", typeof(Dictionary<int, string>).GetUserFriendlyName());
            Assert.Equal("Dictionary< , >", typeof(Dictionary<int, string>).GetUserFriendlyName(false));
        }

        [Fact]
        public void MicrosoftAndOwnTypesAreTold()
        {
            Assert.True(typeof(string).IsMicrosoftType());
            // TypePair comes from the library under test.
            Assert.True(typeof(TypePair).IsMI2Type());
            Assert.False(typeof(TypeExtensionsTests).IsMicrosoftType());
        }

        [Fact]
        public void GetCustomAttributesReturnsTypedArray()
        {
            MarkAttribute[] marks = typeof(Marked).GetCustomAttributes<MarkAttribute>(false);
            // Reflection does not promise attribute order, so the names are sorted before
            // comparing.
            Assert.Equal(new[] { "a", "b" }, marks.Select(m => m.Name).OrderBy(n => n));
        }
    }
}
