namespace ValbeLia.IxtadorSuite.Domain.ModelEntities
{
    /// <summary>
    /// Describes one column of a batch data grid: its header text, the field of the row it shows,
    /// the name of the cell template the view looks up, and its width.
    /// </summary>
    public class BatchDataGridViewColumn
    {
        public string Header { get; set; }

        public string BindingFieldName { get; set; }

        public string TemplateName { get; set; }

        public double Width { get; set; }
    }
}
