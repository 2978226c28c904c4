using System;
using System.Text.RegularExpressions;
using DALLETRA.Common.Attributes;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Features.Text;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features {
    /// <summary>Count the occurrences of a pattern.</summary>
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_MatchCounter", DescriptionKey = "Description_MatchCounter")]
    [FeatureConnectorDescription("Count", typeof (TextResources), "FCD_MatchCounter_Count")]
    public class MatchCounter : MatchBase {
        [NonSerialized]
        private ISocket m_countSocket;

        /// <summary>Initializes a new instance of the <see cref="MatchCounter"/> class.</summary>
        public MatchCounter() {}

        /// <summary>Initializes a new instance of the <see cref="MatchCounter" /> class.</summary>
        /// <param name="name">The least qualified name of the object.</param>
        public MatchCounter(string name) : base(name) {}

        /// <summary>Adds the default sockets.</summary>
        protected override void AddDefaultSockets() {
            base.AddDefaultSockets();
            AddSocket<int>("Count");
        }

        /// <summary>Gets the socket where the count is output.</summary>
        protected ISocket CountSocket { get { return m_countSocket ?? (m_countSocket = GetSocketByName("Count")); } }

        /// <summary>Counts the number of matches and outputs the result.</summary>
        /// <param name="value">The string to match against; may be null.</param>
        /// <param name="expression">The pattern to match.</param>
        protected override void Apply(string value, Regex expression) {
            int count;
            // A null input counts as zero matches rather than raising an error.
            if (value == null)
                count = 0;
            else {
                MatchCollection results = expression.Matches(value);
                // Matches do not overlap, so "aa" in "aaaa" counts 2.
                count = results.Count;
            }

            TriggerSocket(CountSocket, count);
        }
    }
}
