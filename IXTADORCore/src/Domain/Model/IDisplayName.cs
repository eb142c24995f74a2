namespace ValbeLia.IxtadorCore.Domain.Model
{
    /// <remarks>
    /// Generic way to get the two parts of 
    /// text expected for a device name, ex. 
    /// some device can_be 'Make-Model' representation 
    /// (ex. 'Apple-MacBook Pro'), and others can 
    /// use a firstname-lastname scheme.
    /// </remarks>
    public interface IDisplayName
    {
        /// <summary>
        /// The two parts of a display name, such as make and model.
        /// </summary>
        string Identifier1 { get; set; }
        string Identifier2 { get; set; }
    }
}
