using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;

namespace ValbeLia.RalvoVex.Domain.ModelEntities
{
    /// <summary>
    /// Loads and saves a single facility; GetFacility takes no key.
    /// </summary>
    public interface IFacilityRepository
    {
        Facility GetFacility();

        void Save(Facility facility);
    }
}
