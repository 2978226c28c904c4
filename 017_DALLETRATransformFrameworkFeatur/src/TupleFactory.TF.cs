/*
 * Builds eight-element tuples from a flat sequence of T. The first seven elements are converted
 * directly, and the eighth comes from a nested factory of type TF, which reads the items that
 * follow. CreateTuples reads the sequence in consecutive groups, one tuple per group, and fails as
 * a whole if any group cannot be converted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.TypeConversion;

namespace DALLETRA.TransformFramework.Features
{
    internal sealed class TupleFactory<T, T1, T2, T3, T4, T5, T6, T7, T8, TF>
        : TupleFactory<T>
    {
        /// <summary>
        /// Nested factory for the eighth element. It is created with Activator, so TF needs a
        /// public parameterless constructor and must derive from TupleFactory&lt;T&gt;.
        /// </summary>
        private TupleFactory<T> m_extensionFactory;

        public TupleFactory()
        {
            var tupleFactoryType = typeof(TF);
            m_extensionFactory = (TupleFactory<T>)Activator.CreateInstance(tupleFactoryType);
        }

        /// <summary>
        /// There are seven converters, for T1 to T7. T8 has none here because the nested factory
        /// supplies it.
        /// </summary>
        protected override object[] GetConverters()
        {
            return new object[]
            {
                ConverterFactory.GetConverter<T, T1>(),
                ConverterFactory.GetConverter<T, T2>(),
                ConverterFactory.GetConverter<T, T3>(),
                ConverterFactory.GetConverter<T, T4>(),
                ConverterFactory.GetConverter<T, T5>(),
                ConverterFactory.GetConverter<T, T6>(),
                ConverterFactory.GetConverter<T, T7>()
            };
        }

        public override Type TupleType
        {
            get { return typeof(Tuple<T1, T2, T3, T4, T5, T6, T7, T8>); }
        }

        public override bool CanConvert
        {
            // Conversion is possible only when both this level and the nested factory can convert.
            get { return base.CanConvert && m_extensionFactory.CanConvert; }
        }
        
        public override bool CreateTuples(IEnumerable<T> items, out object tuples)
        {
            var canConvert = CanConvert;
            if (canConvert)
            {
                var list = new List<Tuple<T1, T2, T3, T4, T5, T6, T7, T8>>();
                var enumerator = items.GetEnumerator();
                // Each loop pass advances once and lets CreateTuple start on that item, so
                // moveToFirst is false. The tuple then reads the items after it itself.
                while (enumerator.MoveNext())
                {
                    object tuple;
                    if (CreateTuple(enumerator, false, out tuple))
                    {
                        var t = (Tuple<T1, T2, T3, T4, T5, T6, T7, T8>)tuple;
                        list.Add(t);
                    }
                    else
                    {
                        // One failed group discards every tuple built so far: the result is null
                        // and false is returned.
                        canConvert = false;
                        break;
                    }
                }
                tuples = canConvert ? list.AsEnumerable() : null;
            }
            else
            {
                tuples = null;
            }

            return canConvert;
        }

        public override bool CreateTuple(IEnumerator<T> e, bool moveToFirst, out object tuple)
        {
            tuple = null;
            var canConvert = CanConvert;
            T1 v1;
            T2 v2;
            T3 v3;
            T4 v4;
            T5 v5;
            T6 v6;
            T7 v7;
            // Only the first element gets moveToFirst, and each later one passes true. The &&
            // chain stops at the first conversion that fails.
            if (canConvert &&
                Convert(e, 0, moveToFirst, out v1) &&
                Convert(e, 1, true, out v2) &&
                Convert(e, 2, true, out v3) &&
                Convert(e, 3, true, out v4) &&
                Convert(e, 4, true, out v5) &&
                Convert(e, 5, true, out v6) &&
                Convert(e, 6, true, out v7))
            {
                object extension;
                // The nested factory continues from the current position with true and builds the
                // rest from the next items.
                canConvert = m_extensionFactory.CreateTuple(e, true, out extension);
                var v8 = (T8)extension;
                if (canConvert)
                {
                    tuple = new Tuple<T1, T2, T3, T4, T5, T6, T7, T8>(v1, v2, v3, v4, v5, v6, v7, v8);
                }
            }
            return canConvert;
        }
    }
}
