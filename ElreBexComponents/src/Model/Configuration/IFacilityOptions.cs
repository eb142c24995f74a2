/*
 * Fourteen read-write OrderedOption entries for facility details. They include the combined
 * CityStateZip and CityStateZipCountry forms alongside the separate City, State, Zip and Country
 * parts, plus contact entries and one named Empty.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.ElreBex.Model.Configuration
{
    public interface IFacilityOptions
    {
        OrderedOption Name
        {
            get;
            set;
        }
        
        OrderedOption Address1
        {
            get;
            set;
        }

        OrderedOption Address2
        {
            get;
            set;
        }

        OrderedOption CityStateZip
        {
            get;
            set;
        }

        /// <summary>
        /// The combined entries stand beside the separate parts below; this interface sets no
        /// relation between them.
        /// </summary>
        OrderedOption CityStateZipCountry
        {
            get;
            set;
        }

        OrderedOption City
        {
            get;
            set;
        }

        OrderedOption State
        {
            get;
            set;
        }

        OrderedOption Zip
        {
            get;
            set;
        }

        OrderedOption Country
        {
            get;
            set;
        }

        OrderedOption Url
        {
            get;
            set;
        }

        OrderedOption Email
        {
            get;
            set;
        }

        OrderedOption Phone
        {
            get;
            set;
        }

        OrderedOption Fax
        {
            get;
            set;
        }

        /// <summary>
        /// Empty is declared as an ordinary OrderedOption like the others, with nothing here
        /// treating it differently.
        /// </summary>
        OrderedOption Empty
        {
            get;
            set;
        }
    }
}
