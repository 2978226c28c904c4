using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using DALLETRA.Common.Attributes;
using DALLETRA.Filters;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;
using DALLETRA.TypeConversion;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Synchronisation
{
    /// <summary>Outputs a parameter when triggered, allowing the value to be edited.</summary>
    /// <typeparam name="T">The type of the parameter.</typeparam>
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_EditableGate", DescriptionKey = "Description_EditableGate", TagKeys = new[]{"Tags_Parameter"})]
    [GenericParameter("T", typeof(TextResources), "GPD_EditableGate_T", MustBeSerializable = true)]
    public class EditableGate<T> : Gate<T>, IProjectParameter
    {
        // caches
        private T m_cachedData;

        // Each of these fields is optional, so older serialised gates load with defaults: not
        // exposed, no name override, no constraints.
        [OptionalField]
        private bool m_exposed;
        [OptionalField]
        private string m_parameterName;
        [OptionalField]
        private string m_parameterDescription;
        [OptionalField]
        private IFilter<T> m_constraintsFilter;

        /// <summary>Initializes a new instance of the <see cref="EditableGate&lt;T&gt;"/> class.</summary>
        public EditableGate()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="EditableGate&lt;T&gt;" /> class.</summary>
        /// <param name="name">The least qualified name of the object.</param>
        public EditableGate(string name) : base(name)
        {
        }

        /// <summary>Gets or sets the data currently cached.</summary>
        protected override T CachedData { get { return m_cachedData; } set { m_cachedData = value; } }

        /// <summary>Gets or sets the data that should be outputted when triggered.</summary>
        [LocalizedDescription(typeof(TextResources), "LD_EditableGate_Data")]
        [DefaultValue("")]
        public T Data { get { return m_cachedData; }set { m_cachedData = value; } }

        /// <summary>
        ///     Gets or sets whether or not the parameter will be exposed as a project parameter.
        /// </summary>
        [DefaultValue(false)]
        [LocalizedDescription(typeof(TextResources), "LD_EditableGate_Exposed")]
        [LocalizedCategory(typeof(TextResources), "Category_ProjectParameter")]
        public bool Exposed { get { return m_exposed; } set { m_exposed = value; } }

        /// <summary>Gets or sets the name of the project parameter.</summary>
        [LocalizedDescription(typeof(TextResources), "LD_EditableGate_ParameterName")]
        [LocalizedCategory(typeof(TextResources), "Category_ProjectParameter")]
        public string ParameterName
        {
            // With no override, the parameter name follows the feature name, including any later
            // renames.
            get { return m_parameterName ?? Name; }
            set
            {
                string validName;
                // Invalid names are ignored and the previous value is kept.
                if (!FeatureUtils.IsValidFeatureName(value, false, out validName))
                    return;

                // Storing null when the name equals the feature name keeps the parameter tied to
                // later renames.
                if (validName == Name)
                    validName = null;

                m_parameterName = validName;
            }
        }

        /// <summary>Gets or sets the description of the project parameter.</summary>
        [LocalizedDescription(typeof(TextResources), "LD_EditableGate_ParameterDescription")]
        [LocalizedCategory(typeof(TextResources), "Category_ProjectParameter")]
        public string ParameterDescription { get { return m_parameterDescription; } set { m_parameterDescription = value; } }

        /// <summary>Gets or sets the default value for the parameter.</summary>
        [Browsable(false)]
        public object ParameterValue
        {
            // Reads go through the overridden CachedData, so this is the same value as Data and
            // the gate's output.
            get { return CachedData; }
            set
            {
                T data;
                if (value is T)
                    data = (T)value;
                else
                {
                    bool failed;
                    // A failed conversion leaves the current value unchanged instead of storing
                    // default(T).
                    data = (T)ConverterFactory.Convert(value, typeof(T), out failed);
                    if (failed)
                        return;
                }

                var filter = ConstraintsFilter;
                // Values that fail the constraint filter are dropped silently; with no filter,
                // anything convertible is accepted.
                if (filter == null || filter.Passed(data))
                    CachedData = data;
            }
        }

        /// <summary>Gets the type of the parameter.</summary>
        [Browsable(false)]
        public Type ParameterType
        {
            get { return typeof(T); }
        }

        /// <summary>Gets or sets constraints for the parameter's default value.</summary>
        [LocalizedDescription(typeof(TextResources), "LD_EditableGate_Constraints")]
        [LocalizedCategory(typeof(TextResources), "Category_ProjectParameter")]
        public FilterAndType Constraints
        {
            get
            {
                var parameterFilter = ConstraintsFilter;
                return parameterFilter == null ? new FilterAndType(typeof (T)) : new FilterAndType(parameterFilter);
            }
            // A filter that is not an IFilter<T> becomes null, which removes all constraints.
            set { ConstraintsFilter = value.Filter as IFilter<T>; }
        }

        /// <summary>Gets or sets the filter representing the parameter's constraints.</summary>
        [Browsable(false)]
        public IFilter<T> ConstraintsFilter { get { return m_constraintsFilter; } set { m_constraintsFilter = value; } }
    }
}
