using System;
using System.Collections.Generic;
using DALLETRA.Serialization;
using Xunit;

namespace DALLETRA.Serialization.Tests
{
    [Serializable]
    public class Signed
    {
        [StateSignature(true)] private int m_counted;
        /// <summary>
        /// A private field without the attribute: changing it leaves the signature unchanged.
        /// </summary>
        private int m_ignored;
        [StateSignature(true, OrderedEnumerable = true)] private List<string> m_ordered = new List<string>();

        /// <summary>
        /// A public property without the attribute still counts, since changing Setting changes the
        /// signature.
        /// </summary>
        public string Setting { get; set; }

        /// <summary>
        /// false keeps Label out of the signature.
        /// </summary>
        [StateSignature(false)]
        public string Label { get; set; }

        /// <summary>
        /// Without OrderedEnumerable, reversing this list leaves the signature unchanged.
        /// </summary>
        public List<string> Unordered { get; set; }

        /// <summary>
        /// Assigning a delegate leaves the signature unchanged.
        /// </summary>
        public Action Listener;

        public Signed(int counted, int ignored, string[] ordered)
        {
            m_counted = counted;
            m_ignored = ignored;
            m_ordered.AddRange(ordered);
            Unordered = new List<string> { "p", "q" };
        }
    }

    public class SignatureTests
    {
        static string Sign(object graph)
        {
            return new SignatureProvider().GetSignature(graph);
        }

        [Fact]
        public void SignatureFollowsSignedMembersOnly()
        {
            var signature = Sign(new Signed(1, 1, new[] { "a", "b" }) { Setting = "s", Label = "l" });

            Assert.Equal(signature, Sign(new Signed(1, 1, new[] { "a", "b" }) { Setting = "s", Label = "l" }));
            Assert.NotEqual(signature, Sign(new Signed(2, 1, new[] { "a", "b" }) { Setting = "s", Label = "l" }));
            Assert.NotEqual(signature, Sign(new Signed(1, 1, new[] { "a", "b" }) { Setting = "t", Label = "l" }));
            // m_ignored, Label and Listener all differ here, yet the signature stays the same.
            Assert.Equal(signature, Sign(new Signed(1, 2, new[] { "a", "b" }) { Setting = "s", Label = "other", Listener = () => { } }));
        }

        [Fact]
        public void OnlyOrderedEnumerablesSignTheirOrder()
        {
            var signed = new Signed(1, 1, new[] { "a", "b" });
            var signature = Sign(signed);

            signed.Unordered.Reverse();
            Assert.Equal(signature, Sign(signed));
            // Reversing the OrderedEnumerable list does change the signature.
            Assert.NotEqual(signature, Sign(new Signed(1, 1, new[] { "b", "a" })));
        }

        [Fact]
        public void SignatureSurvivesSerialization()
        {
            var signed = new Signed(3, 4, new[] { "x" }) { Setting = "s" };
            // The unsigned field and the list order survive the clone as well, and the signature
            // must match the original's.
            Assert.Equal(Sign(signed), Sign(SerializationUtil.Clone(signed)));
        }
    }
}
