/*
 * User-facing project feature that only fixes DataProject's input type to IEnumerable<Object> and
 * its output type to IEnumerable<String>, with each constructor passing straight through to the
 * base.
 */
using System;
using System.Collections.Generic;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;
using DALLETRA.TypeConversion;
using DALLETRA.Extensions;

namespace DALLETRA.TransformFramework.Features.Projects
{
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_ExcelAddInProject", DescriptionKey = "Description_ExcelAddInProject")]
    public class ExcelAddInProject : DataProject<IEnumerable<Object>, IEnumerable<String>>
    {
        public ExcelAddInProject() : base() { }
        public ExcelAddInProject(string name) : base(name) { }
        public ExcelAddInProject(string name, IFeature[] features) : base(name, features) { }
    }
}
