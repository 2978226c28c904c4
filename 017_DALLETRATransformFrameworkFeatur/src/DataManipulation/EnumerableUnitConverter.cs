/*
 * Converts a sequence of unit values from one unit type to another unit type that shares the same
 * base unit. The whole input is converted into one buffer. If every item converts, a copied array
 * goes to the out socket. If any step throws, nothing partial is sent; the untouched input goes to
 * the failed socket instead. A null input produces a null output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Units;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
    [FeatureAttribute(
        ResourceType = typeof(TextResources),
        UserFacing = true,
        TemplateNameKey = "Template_EnumerableUnitConverter",
        DescriptionKey = "Description_EnumerableUnitConverter")]
    [Serializable]
    public class EnumerableUnitConverter<TBaseUnit, TFrom, TTo> :
        ConverterBase<IEnumerable<TFrom>, IEnumerable<TTo>>
        where TBaseUnit : Unit<TBaseUnit>
        where TFrom : Unit<TBaseUnit>
        where TTo : Unit<TBaseUnit>, new()
    {
        #region Constructors

        public EnumerableUnitConverter()
        {
        }

        public EnumerableUnitConverter(string name) : base(name)
        {
        }

        #endregion

        #region ConverterBase Overrides

        /// <summary>
        /// Returns false, so this converter is never marked as unable to convert.
        /// </summary>
        public override bool ConversionsImpossible
        {
            get
            {
                return false;
            }
        }

        protected override void Convert(IEnumerable<TFrom> data)
        {
            if (data == null)
            {
                var outSocket = OutSocket;
                // The cast picks the IEnumerable<TTo> overload, so a typed null is sent rather
                // than an untyped one.
                TriggerSocket(outSocket, (IEnumerable<TTo>)null);
                return;
            }

            var failed = false;
            // The list grows as items are added, so the input is enumerated only once, inside the try.
            var list = new List<TTo>();
            try
            {
                list.AddRange(
                    data.Select(item => (UnitBase)item == null ? default(TTo) : item.Convert<TTo>()));
            }
            catch
            {
                failed = true;
            }

            if (failed)
            {
                var failedSocket = FailedSocket;
                // The original input is sent on failure, and the partly filled list is discarded.
                TriggerSocket(failedSocket, data);
                return;
            }

            var outSocketFinal = OutSocket;
            // ToArray sends a snapshot that is separate from the working list.
            TriggerSocket(outSocketFinal, (IEnumerable<TTo>)list.ToArray());
        }

        #endregion
    }
}
