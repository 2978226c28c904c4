using System;

using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Units;

namespace DALLETRA.TransformFramework.Features.DataManipulation {
    /// <summary>
    /// Converts a <see cref="UnitBase"/> to the units determined by the symbol <see cref="T:System.String"/>, even if impossible.
    /// </summary>
    /// <remarks>
    /// If conversion would be impossible, the value of the <see cref="Symbol">Symbol</see> property is ignored and the input data is left unchanged.
    /// </remarks>
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_BlindUnitConverter", DescriptionKey = "Description_BlindUnitConverter")]
    [FeatureConnectorDescription("Symbol", typeof(TextResources), "FCD_BlindUnitConverter_Symbol")]
    public class BlindUnitConverter : ConverterBase<UnitBase, UnitBase> {
        /// <summary>
        /// May be null or unset; conversion is still attempted and any failure goes to Failed.
        /// </summary>
        private string m_symbol;

        /// <summary>
        /// Initialses new instance.
        /// </summary>
        public BlindUnitConverter() {
        }

        /// <summary>
        /// Initialises new instance with given name.
        /// </summary>
        /// <param name="name">the name for the new instance, or <c>null</c> to assign the default name</param>
        public BlindUnitConverter(string name)
            : base(name) {
        }

        protected override void AddDefaultPlugs() {
            base.AddDefaultPlugs();
            AddPlug<string>("Symbol", SetSymbol);
        }

        /// <summary>
        /// Gets or sets the target unit.
        /// </summary>
        [LocalizedCategory(typeof(TextResources), "Category_Operation")]
        [LocalizedDescription(typeof(TextResources), "LD_BlindUnitConverter_Symbol")]
        public string Symbol {
            get {
                return m_symbol;
            }
            set {
                m_symbol = value;
            }
        }

        /// <summary>
        /// The plug and the property share storage, so the last write wins.
        /// </summary>
        protected virtual void SetSymbol(string data) {
            Symbol = data;
        }

        /// <summary>
        /// Gets whether conversions are deemed impossible.
        /// </summary>
        /// <value>Always returns <c>false</c>.</value>
        public override bool ConversionsImpossible {
            // do not validate symbol
            get {
                // Never reports impossibility, so every input reaches Convert, and a bad symbol
                // only shows up as a per-item failure.
                return false;
            }
        }

        /// <summary>
        /// Converts the given input to the target output.
        /// </summary>
        /// <param name="data">the input to convert</param>
        protected override void Convert(UnitBase data) {
            // Any exception, including one from a null input, sends the original data unchanged to
            // Failed, and nothing is sent on Out.
            UnitBase output;
            try {
                output = data.Convert(Symbol);
            } catch {
                TriggerSocket(FailedSocket, data);
                output = null;
                return;
            }

            TriggerSocket(OutSocket, output);
        }
    }
}
