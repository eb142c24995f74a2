/*
 * Exposes a component's FacilityInformationConfiguration, which callers may both read and replace
 * through the setter.
 */
using ValbeLia.ElreBex.Model.Configuration;

namespace ValbeLia.ElreBex.Model.Components
{
    public interface IFacilityInformationComponent
    {
        FacilityInformationConfiguration Configuration
        {
            get;
            set;
        }
    }
}
