using System;
using System.Linq;

namespace DALLETRA.TypeConversion
{
    /// <summary>
    /// Converts to an Ole Automation Date <i>from</i> a DateTime
    /// </summary>
    [Serializable]
    public class ToOleAutomationDateConverter : DynamicTypeConverter<DateTime, Double>
    {
        public override Double Convert(DateTime data)
        {
            // ToOADate counts days since 30 December 1899, with the time as a fraction: noon on 31
            // December 1899 gives 1.5.
            return data.ToOADate();
        }

        public override bool ConversionGuaranteed
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Converts to a DateTime <i>from</i> an Ole Automation Date
    /// </summary>
    [Serializable]
    public class FromOleAutomationDateConverter : DynamicTypeConverter<Double, DateTime>
    {
        public override DateTime  Convert(Double data)
        {
            // FromOADate throws ArgumentException for values outside the supported OLE date range.
            return DateTime.FromOADate(data);
        }

        public override bool ConversionGuaranteed
        {
            get { return false; }
        }
    }
}
