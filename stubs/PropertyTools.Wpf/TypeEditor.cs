// Stand-in for PropertyTools.Wpf (old API), written from DALLETRA's callers: the template a
// PropertyEditor uses for properties of one type.
using System;
using System.Windows;

namespace PropertyTools.Wpf
{
    public class TypeEditor
    {
        public Type EditedType { get; set; }

        public DataTemplate EditorTemplate { get; set; }

        /// <summary>
        /// Gets or sets whether the value's own properties may be expanded below it.
        /// </summary>
        public bool AllowExpand { get; set; }
    }
}
