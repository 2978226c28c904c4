using System;
using System.Reflection;
using DALLETRA.Filters;
using DALLETRA.Filters.Extensions;
using DALLETRA.Resources;
using DALLETRA.Serialization;
using DALLETRA.ViewModel.Services;
using Xunit;

namespace DALLETRA.ViewModel.Tests
{
    // FilterBuilderViewModel, the filter tree's nodes and the image provider the tray's items take
    // need WPF, which Mono lacks: these tests take the builder's and the tray's steps that load
    // without it.
    public class FilterGroupTests
    {
        /// <summary>
        /// The filter tray puts a filter type under "Filter Groups" by this rule, and shows it by
        /// the Filter attribute declared on the type itself.
        /// </summary>
        [Fact]
        public void TemplateSourceFindsTheGroupFiltersAsGroups()
        {
            MethodInfo groupName = typeof(FilterTemplateSource).GetMethod("GetTemplateGroupName", BindingFlags.Static | BindingFlags.NonPublic);
            foreach (Type type in new[] { typeof(AndOperator<>), typeof(OrOperator<>), typeof(NandOperator<>), typeof(NorOperator<>), typeof(XorOperator<>) })
            {
                Assert.Equal(TextResources.FilterTemplateSource_FilterGroupsName, groupName.Invoke(null, new object[] { type }));
                var attribute = (FilterAttribute)Attribute.GetCustomAttribute(type, typeof(FilterAttribute), false);
                Assert.NotNull(attribute.Description);
                Assert.Equal(type.Name.Replace("`1", "").Replace("Operator", " Operator"), attribute.DisplayName);
            }
            Assert.Equal(TextResources.FilterTemplateSource_FilterElementsName, groupName.Invoke(null, new object[] { typeof(GreaterThan<>) }));
        }

        /// <summary>
        /// A group takes two tests as the builder's AddFilter adds them, is reordered as its
        /// Advance move does, and, cloned as the builder hands it to its client, filters as an And.
        /// </summary>
        [Fact]
        public void GroupBuiltByTheFilterBuilderStepsFiltersAsItsOperator()
        {
            IFilterGroup<int> group = new AndOperator<int>();
            var above10 = new GreaterThan<int>(10);
            group.Add(new GreaterThan<int>(5));
            group.Add(above10);
            group.Move(above10, group.IndexOf(above10) - 1);

            var clone = SerializationUtil.Clone<IFilter<int>>(group);
            Assert.Same(above10, group.Filters[0]);
            Assert.Equal(new[] { false, false, true }, new[] { clone.Passed(3), clone.Passed(7), clone.Passed(12) });
        }
    }
}
