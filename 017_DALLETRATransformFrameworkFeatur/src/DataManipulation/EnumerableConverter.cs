namespace DALLETRA.TransformFramework.Features.DataManipulation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using DALLETRA.Resources;
    using DALLETRA.TransformFramework.Attributes;
    using DALLETRA.TransformFramework.Server;
    using DALLETRA.TypeConversion;

    /// <summary>
    /// Represents a component that converts all the elements of a collection on 
    /// demand.
    /// </summary>
    /// <typeparam name="TFrom">The type of data going into the conversion.</typeparam>
    /// <typeparam name="TTo">The type of data coming out of the conversion.</typeparam>
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_EnumerableConverter", DescriptionKey = "Description_EnumerableConverter")]
    public class EnumerableConverter<TFrom, TTo> : ConverterBase<IEnumerable<TFrom>, IEnumerable<TTo>>
    {
        /// <summary>
        /// Stores the converter.
        /// </summary>
        [NonSerialized]
        private DynamicTypeConverter<TFrom, TTo> m_converter;

        /// <summary>
        /// Stores a value indicating whether the converter has been obtained.
        /// </summary>
        [NonSerialized]
        private bool m_getConverterCalled;


        /// <summary>
        /// Initializes a new instance of the EnumerableConverter class.
        /// </summary>
        public EnumerableConverter()
        { }

        /// <summary>
        /// Initializes a new instance of the EnumerableConverter class.
        /// </summary>
        /// <param name="name">The name of the instance.</param>
        public EnumerableConverter(string name)
            : base(name)
        { }

        /// <summary>
        /// Gets a value indicating whether data conversions for this instance
        /// are impossible due to inability to construct a converter or a method
        /// due to unavailability of a converter.
        /// </summary>
        public override bool ConversionsImpossible
        {
            get
            {
                return GetConverter() == null;
            }
        }

        /// <summary>
        /// Gets an appropriate converter for this instance.
        /// </summary>
        /// <returns>
        /// A valid <see cref="DynamicTypeConverter{TFrom,TTo}"/> for 
        /// converting from TFrom to TTo.
        /// </returns>
        private DynamicTypeConverter<TFrom, TTo> GetConverter()
        {
            // The flag tells "not yet requested" apart from "requested and got null". A null
            // result from the factory is therefore cached too, and the factory is asked only once
            // per instance. Both fields are not serialized, so the lookup repeats after
            // deserialization.
            if (!m_getConverterCalled)
            {
                m_getConverterCalled = true;
                m_converter = ConverterFactory.GetConverter<TFrom, TTo>();
            }

            return m_converter;
        }

        /// <summary>
        /// Converts the supplied data to type TTo and triggers the output socket.
        /// </summary>
        /// <param name="data">The value to be converted.</param>
        protected override void Convert(IEnumerable<TFrom> data)
        {
            // check that conversions are possible
            if (ConversionsImpossible)
            {
                // The Failed socket receives the original input unchanged.
                TriggerSocket(FailedSocket, data);
                return;
            }

            // check for nulls
            if (data == null)
            {
                // A null input is not a failure and yields a null output. The cast selects the
                // typed overload.
                TriggerSocket(OutSocket, (IEnumerable<TTo>)null);
                return;
            }

            // attempt to perform the conversions
            bool failed = false;
            // The list grows as elements are added, so the input is enumerated only once, by the
            // foreach inside the try.
            var outputData = new List<TTo>();
            DynamicTypeConverter<TFrom, TTo> converter = GetConverter();
            try
            {
                TTo to;
                foreach (TFrom from in data)
                {
                    to = converter.Convert(from);
                    outputData.Add(to);
                }
            }
            catch
            {
                // Any exception fails the whole collection, whether it comes from converting an
                // element or from enumerating the input. Partial results are discarded.
                failed = true;
            }

            // trigger socket depending on whether an exception was thrown
            if (failed)
            {
                TriggerSocket(FailedSocket, data);
                return;
            }

            // The output is a new array that is separate from the working list.
            TriggerSocket(OutSocket, (IEnumerable<TTo>)outputData.ToArray());
        }
    }
}
