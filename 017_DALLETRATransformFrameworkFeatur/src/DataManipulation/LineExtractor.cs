/*
 * Splits incoming text into lines and sends them as a string array on the Lines socket. Windows,
 * old Mac and Unix line breaks are all accepted, in any mix. When RemoveEmptyLines is set,
 * zero-length lines are dropped before the array is sent. A null text sends nothing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
    [FeatureAttribute(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_LineExtractor", DescriptionKey = "Description_LineExtractor")]
    [FeatureConnectorDescriptionAttribute("Text", typeof(TextResources), "FCD_LineExtractor_Text")]
    [FeatureConnectorDescriptionAttribute("Lines", typeof(TextResources), "FCD_LineExtractor_Lines")]
    [FeatureCategoryAttribute(typeof(TextResources), "Category_DataManipulation")]
    [Serializable]
    public class LineExtractor : ConnectorHost
    {
        #region Fields

        /// <summary>
        /// Cached Lines socket, resolved lazily and not serialised.
        /// </summary>
        [NonSerialized]
        private ISocket m_linesSocket;
        /// <summary>
        /// Unlike the socket cache, this setting is serialised, so it is kept with the component.
        /// </summary>
        private bool m_removeEmptyLines;
        #endregion

        #region Constructors

        public LineExtractor()
        {
        }

        public LineExtractor(string name) : base(name)
        {
        }
        #endregion

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            AddPlug<string>("Text", SetText);
        }

        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();

            AddSocket<string[]>("Lines");
        }

        protected ISocket LinesSocket
        {
            get
            {
                return m_linesSocket ?? (m_linesSocket = GetSocketByName("Lines"));
            }
        }

        [LocalizedCategory(typeof(TextResources), "Category_Operation")]
        [LocalizedDescription(typeof(TextResources),"LD_LineExtractor_RemoveEmptyLines")]
        [DefaultValue(false)]
        public bool RemoveEmptyLines
        {
            get
            {
                return m_removeEmptyLines;
            }
            set
            {
                m_removeEmptyLines = value;
            }
        }

        /// <summary>
        /// An empty string splits into one empty line, so it gives [""], or an empty array when
        /// RemoveEmptyLines is on.
        /// </summary>
        protected virtual void SetText(string text)
        {
            if (text != null)
            {
                // "\r\n" is listed first so that a CRLF pair counts as one break. Example:
                // "a\r\n\nb" gives ["a", "", "b"], and a trailing newline gives a trailing empty
                // element.
                var lines = Regex.Split(text, @"\r\n|\r|\n");

                if (RemoveEmptyLines)
                {
                    // IsNullOrEmpty removes only zero-length lines; lines made only of spaces are
                    // kept.
                    lines = lines.Where(s => !string.IsNullOrEmpty(s)).ToArray();
                }

                var linesSocket = LinesSocket;
                TriggerSocket(linesSocket, lines);
            }
        }
    }
}
