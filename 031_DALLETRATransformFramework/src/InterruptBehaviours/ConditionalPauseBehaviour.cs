/*
 * Interrupt behaviour that blocks only when the data under test is a T and its filter passes it.
 * Tests without data never block, and with no filter nothing blocks, which the Never description
 * and WillNeverBlockWhenEnabled report. It is marked as not user-facing.
 */
using System;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeConversion;
using DALLETRA.Filters;

namespace DALLETRA.TransformFramework.InterruptBehaviours
{

    [InterruptBehaviour(UserFacing=false)]
    [Serializable()]
    public class ConditionalPauseBehaviour<T> : InterruptBehaviourBase, ILimitable<T>
    {

        #region Constructors

        public ConditionalPauseBehaviour() : this(null) { }
        public ConditionalPauseBehaviour(IFilter<T> filter)
            : base()
        {
            Filter = filter;
        }
        #endregion Constructors


        #region ILimitable<T> Members

        public IFilter<T> Filter { get; set; }

        /// <summary>
        /// False when no filter is set; the filter is read once into a local so it cannot change
        /// between the null check and the call.
        /// </summary>
        public virtual bool PassesFilter(T value)
        {
            var filter = Filter;
            return (filter != null)
                && (filter.Passed(value));
        }

        #endregion


        protected override bool TestInternal(out bool expired)
        {
            expired = false;
            return false;
        }

        protected override bool TestInternal<TData>(TData data, out bool expired)
        {
            // Only TData types assignable to T are converted and filtered; with T = object an int
            // is tested, but with T = int a string falls through to the data-less test and returns
            // false.
            if (typeof(T).IsAssignableFrom(typeof(TData)))
            {
                var converter = ConverterFactory.GetConverter<TData, T>();
                return Test(converter.Convert(data), out expired);
            }
            else
                return TestInternal(out expired);
        }

        protected virtual bool Test(T data, out bool expired)
        {
            var filter = Filter;
            expired = false;
            return (filter != null)
                && (filter.Passed(data));
        }

        public override string Description
        {
            get
            {
                var filter = Filter;
                return filter == null
                        ? TextResources.InterruptBehaviourDescription_Never
                        : String.Format("{0} {1}", TextResources.InterruptBehaviourDescription_When, filter.ToString());
            }
        }

        public override bool WillAlwaysBlockWhenEnabled
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Only a missing filter guarantees no blocking; with a filter set, some values may pass
        /// and others not, so neither guarantee holds.
        /// </summary>
        public override bool WillNeverBlockWhenEnabled
        {
            get
            {
                return Filter == null;
            }
        }

    }

}
