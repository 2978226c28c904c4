using System;
using System.Linq;
using System.Text.RegularExpressions;

using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeConversion;

namespace DALLETRA.TransformFramework.Features.Text {
    /// <summary>
    /// Finds matches for a provided regular expression in an input string.
    /// </summary>
    [Serializable]
    [FeatureConnectorDescription("Matches", typeof(TextResources), "FCD_MatchFinder_Matches")]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_MatchFinder", DescriptionKey = "Description_MatchFinder")]
    public class MatchFinder : MatchBase {
        [NonSerialized]
        private ISocket m_matchesSocket;

        /// <summary>
        /// Initialises new instance.
        /// </summary>
        public MatchFinder() {
        }

        /// <summary>
        /// Initialises new instance with given name.
        /// </summary>
        /// <param name="name">the name for the new instance, or <c>null</c> to assign the default name</param>
        public MatchFinder(String name)
            : base(name) {
        }

        /// <summary>
        /// A shared empty array is used for null input; it holds no elements, so sharing it is
        /// harmless.
        /// </summary>
        private static readonly String[] EmptyMatches = new String[0];

        protected override void AddDefaultSockets() {
            base.AddDefaultSockets();
            AddSocket<String[]>("Matches");
        }

        protected ISocket MatchesSocket {
            get {
                return m_matchesSocket ?? (m_matchesSocket = GetSocketByName("Matches"));
            }
        }

        /// <summary>
        /// A null value yields an empty array rather than an error; otherwise every match text is
        /// returned in order, e.g. pattern \d on "a1b2" gives ["1","2"].
        /// </summary>
        protected override void Apply(String value, Regex expression) {
            String[] matches;
            if (value == null) {
                matches = EmptyMatches;
            } else {
                MatchCollection mc = expression.Matches(value);
                matches = mc.Cast<Match>().Select(m => m.ToString()).ToArray();
            }

            // Matches is sent even when empty, so downstream always receives an array and never
            // null.
            TriggerSocket(MatchesSocket, matches);
        }
    }
}
