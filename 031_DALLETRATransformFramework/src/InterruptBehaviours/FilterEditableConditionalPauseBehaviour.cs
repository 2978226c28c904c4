using System;

using DALLETRA.Common.Attributes;
using DALLETRA.Filters;

using textres = DALLETRA.Resources.TextResources;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.InterruptBehaviours
{
    /// <summary>
    /// Provides support for the On-Conditional-Pause InterruptBehaviour functionality
    /// </summary>
    /// <typeparam name="T">The type of data to be analysed</typeparam>
    [Serializable()]
    [GenericParameter("T", typeof(textres), "GPD_FilterEditableConditionalPauseBehaviour_T")]
    [InterruptBehaviour(typeof(textres), "IB_DisplayName_FilterEditableConditionalPauseBehaviour", "IB_Desc_FilterEditableConditionalPauseBehaviour")]
    public class FilterEditableConditionalPauseBehaviour<T> : ConditionalPauseBehaviour<T>
    {
        /// <summary>
        /// Provides a parameterless constructor.
        /// </summary>
        public FilterEditableConditionalPauseBehaviour()
            : base((IFilter<T>)null)
        {
        }

        /// <summary>
        /// Provides a constructor accepting an initialising <see cref="IFilter{T}"/>.
        /// </summary>
        /// <param name="filter">The filter with which this behaviour is to be initialised</param>
        public FilterEditableConditionalPauseBehaviour(IFilter<T> filter)
            : base(filter)
        {
        }

        /// <summary>
        /// Gets or sets a value denoting the filter to serve as this behaviour's condition.
        /// </summary>
        /// <seealso cref="FilterAndType"/>
        [LocalizedDescription(typeof(textres), "LD_FilterEditableConditionalPauseBehaviour_Filter")]
        public FilterAndType Filter
        {
            // A null base filter still yields a descriptor carrying T, so an editor can offer
            // filters of the right type.
            get
            {
                IFilter<T> filter = base.Filter;

                if(filter == null)
                {
                    return new FilterAndType(typeof(T));
                }

                return new FilterAndType((object)filter);
            }
            set
            {
                // A filter that does not implement IFilter<T> becomes null here, which clears the
                // condition instead of raising an error.
                base.Filter = value.Filter as IFilter<T>;
            }
        }
    }
}
