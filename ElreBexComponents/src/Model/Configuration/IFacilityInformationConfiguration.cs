/*
 * Holds one read-write FacilityOptions set for facility information.
 */
namespace ValbeLia.ElreBex.Model.Configuration
{
    public interface IFacilityInformationConfiguration
    {
        FacilityOptions FacilityOptions
        {
            get;
            set;
        }
    }
}
