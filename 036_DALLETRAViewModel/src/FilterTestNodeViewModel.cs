/*
 * Wraps a filter test that compares T items against an operand of type U as a tree node, and
 * exposes that operand for two-way binding. Edits made through FilterTestOperand are written to
 * the wrapped test, and changes the test raises itself are relayed back. Both paths end in the
 * same FilterTestOperand notification and UpdateName call.
 */
namespace DALLETRA.ViewModel
{
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using DALLETRA.Filters;

    public class FilterTestNodeViewModel<T, U> : FilterNodeViewModel<T>
    {
        public FilterTestNodeViewModel(IFilterTest<T, U> filterTest, FilterGroupNodeViewModel<T> parent)
            : base(filterTest, parent)
        {
        }
        public Type OperandType
        {
            get { return typeof (U); }
        }
        public U FilterTestOperand
        {
            get
            {
                var filterTest = Filter as IFilterTest<T, U>;
                // When the wrapped filter is not an IFilterTest<T, U>, the getter returns
                // default(U), such as 0 for int or null for a reference type, and the setter does
                // nothing.
                return filterTest != null ? filterTest.TestOperand : default(U);
            }
            set
            {
                var filterTest = Filter as IFilterTest<T, U>;
                if(filterTest != null)
                {
                    var hasChanged = !Equals(filterTest.TestOperand, value);
                    if(hasChanged)
                    {
                        // Any exception from the test's setter is swallowed, and the notification
                        // and UpdateName below still run, so bindings re-read whatever operand the
                        // test actually kept.
                        try
                        {
                            filterTest.TestOperand = value;
                        }
                        catch
                        {
                        }
                        OnPropertyChanged(() => FilterTestOperand);
                        UpdateName();
                    }
                }
            }
        }
        protected override void Filter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.Filter_PropertyChanged(sender, e);
            switch(e.PropertyName)
            {
                case "TestOperand":
                    this.OnPropertyChanged(() => FilterTestOperand);
                    UpdateName();
                    break;
                case "PreOperandText":
                case "PostOperandText":
                    UpdateName();
                    break;
            }
        }
    }
}
