namespace DALLETRA.ViewModel.Reference
{
    /// <summary>
    /// Describes one column of a grid view: the view builds the column from the header, the
    /// resource keys of its templates, the field it binds to and its width.
    /// </summary>
    public interface IGridViewColumnDescriptor
    {
        /// <summary>
        /// The header text; null leaves the header to its template.
        /// </summary>
        string Header { get; }

        /// <summary>
        /// The resource key of the header template, or null.
        /// </summary>
        string HeaderTemplateName { get; }

        /// <summary>
        /// The resource key of the cell template, or null when the column binds to a field.
        /// </summary>
        string CellTemplateName { get; }

        /// <summary>
        /// The property of the row item the column displays, used when no cell template is named.
        /// </summary>
        string BindingFieldName { get; }

        /// <summary>
        /// The width in device-independent units.
        /// </summary>
        double Width { get; }
    }
}
