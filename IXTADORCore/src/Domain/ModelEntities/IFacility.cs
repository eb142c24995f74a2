namespace ValbeLia.IxtadorCore.Domain.ModelEntities
{
    /// <summary>
    /// Facility contact data printed on reports.
    /// </summary>
    public interface IFacility
    {
        /// <summary>
        /// Gets or sets the facility name.
        /// </summary>
        string Name { get; set; }
        
        /// <summary>
        /// Gets or sets the first facility's address.
        /// </summary>
        string Address1 { get; set; }
        
        /// <summary>
        /// Gets or sets the second facility's address.
        /// </summary>
        string Address2 { get; set; }
        
        /// <summary>
        /// Gets or sets the facility city.
        /// </summary>
        string City { get; set; }
        
        /// <summary>
        /// Gets or sets the facility state.
        /// </summary>
        string State { get; set; }
        
        /// <summary>
        /// Gets or sets the facility zip code. Can include both 5 and 9 digit zip codes.
        /// </summary>
        string Zip { get; set; }
        
        /// <summary>
        /// Gets or sets the facility country.
        /// </summary>
        string Country { get; set; }
        
        /// <summary>
        /// Gets or sets the facility url.
        /// </summary>
        string Url { get; set; }

        /// <summary>
        /// Gets or sets the facility email.
        /// </summary>
        string Email { get; set; }
        
        /// <summary>
        /// Gets or sets the facility phone number.
        /// </summary>
        string Phone { get; set; }

        /// <summary>
        /// Gets or sets the facility fax number.
        /// </summary>
        string Fax { get; set; }
    }
}
