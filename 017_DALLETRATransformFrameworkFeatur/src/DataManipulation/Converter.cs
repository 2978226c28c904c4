namespace DALLETRA.TransformFramework.Features.DataManipulation
{
    using System;
    using Common.Attributes;
    using Attributes;
    using TypeConversion;
    using Resources;

    /// <summary>
    /// Converts data items from one type to another.
    /// </summary>
    [Serializable]
    [Feature(
        ResourceType = typeof(TextResources),
        UserFacing = true,
        TemplateNameKey = "Template_Converter",
        DescriptionKey = "Description_Converter"
        )]
    public class Converter<TFrom, TTo> : ConverterBase<TFrom, TTo>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Converter&lt;TFrom,TTo&gt;"/> class.
        /// </summary>
        public Converter()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Converter&lt;TFrom,TTo&gt;"/> class with the given name.
        /// </summary>
        /// <param name="name">The name of the new feature.</param>
        public Converter(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Whether conversions are impossible using this converter instance.
        /// </summary>
        public override bool ConversionsImpossible
        {
            get
            {
                // The lookup result is cached, so this stays fixed for the life of the instance.
                return GetConverter() == null;
            }
        }

        private DynamicTypeConverter<TFrom, TTo> GetConverter()
        {
            // A separate flag is needed because a null converter is a valid cached answer and must
            // not trigger the factory again.
            if (!m_getConverterCalled)
            {
                m_getConverterCalled = true;
                m_converter = ConverterFactory.GetConverter<TFrom, TTo>();
            }
            return m_converter;
        }

        /// <summary>
        /// The converter is rebuilt after deserialization because both fields reset to their
        /// defaults.
        /// </summary>
        [NonSerialized]
        private DynamicTypeConverter<TFrom, TTo> m_converter;
        [NonSerialized]
        private bool m_getConverterCalled;

        /// <summary>
        /// Performs type conversions.
        /// </summary>
        /// <param name="data">The data to parse.</param>
        protected override void Convert(TFrom data)
        {
            // With no converter every item goes to "Failed" unchanged instead of throwing.
            if (ConversionsImpossible)
            {
                TriggerSocket(FailedSocket, data);
                return;
            }

            DynamicTypeConverter<TFrom, TTo> converter = GetConverter();

            TTo converted;
            bool conversionFailed = false;
            // Any exception from the converter routes the original input to "Failed"; the socket
            // is triggered outside the try so errors from downstream features are not taken as
            // conversion failures.
            try
            {
                converted = converter.Convert(data);
            }
            catch
            {
                conversionFailed = true;
                converted = default(TTo);
            }

            if (conversionFailed)
            {
                TriggerSocket(FailedSocket, data);
                return;
            }

            TriggerSocket(OutSocket, converted);
        }
    }
}
