/*
 * Reads and writes one Facility record: GetFacility takes no key, and Save takes the facility.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
    public interface IFacilityRepository
    {
        Facility GetFacility();

        void Save(Facility facility);
    }
}
