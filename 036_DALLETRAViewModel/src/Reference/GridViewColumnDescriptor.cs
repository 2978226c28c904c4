namespace DALLETRA.ViewModel.Reference
{
    /// <summary>
    /// A settable <see cref="IGridViewColumnDescriptor"/>, filled in with an object initialiser.
    /// </summary>
    public sealed class GridViewColumnDescriptor : IGridViewColumnDescriptor
    {
        public string Header { get; set; }

        public string HeaderTemplateName { get; set; }

        public string CellTemplateName { get; set; }

        public string BindingFieldName { get; set; }

        public double Width { get; set; }
    }
}
