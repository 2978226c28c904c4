/*
 * Passes each value received on In to the outputs unchanged, together with whether it satisfies
 * the filter that can be given at construction.
 */
using System;
using DALLETRA.Filters;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TypeBrowser;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Conditionals
{
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true,
        TemplateNameKey = "Template_Test", DescriptionKey = "Description_Test")]
    public class Test<T> : InOutTest<T, T>
    {
        public Test() { }
        public Test(string name) : base(name) { }
        public Test(string name, IFilter<T> filter) : base(name, filter) { }

        protected override void In(T data)
        {
            // The filter is evaluated once per value, and the result goes to TriggerOutputs with
            // the data.
            var passesFilter = PassesFilter(data);
            TriggerOutputs(data, passesFilter);
        }
    }
}
