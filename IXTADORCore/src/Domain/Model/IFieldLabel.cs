namespace ValbeLia.IxtadorCore.Domain.Model
{
    /// <remarks>
    /// This class is an adornment, NOT a model.
    /// </remarks>
    /// <seealso cref="ValbeLia.IxtadorCore.Domain.Model.IUserDefinedFieldLabel"/>
    public interface IFieldLabel
    {
        #region PROPERTIES

        /// <summary>
        /// User defined field key. 
        /// </summary>
        string FieldKey { get; }

        /// <summary>
        /// User defined field name. 
        /// </summary>
        string FieldName { get; }

        /// <summary>
        /// User defined label.
        /// </summary>
        string Label { get; set; }

        /// <summary>
        /// User defined tooltip.
        /// </summary>
        string ToolTip { get; set; }

        #endregion
    }
}
