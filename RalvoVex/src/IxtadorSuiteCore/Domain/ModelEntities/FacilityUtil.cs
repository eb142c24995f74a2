/*
 * Serves one lazily created, shared instance that reads and saves the facility through a
 * repository backed by an XML file, and notifies listeners after each save.
 */
using System;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
    public class FacilityUtil
    {
        static FacilityUtil instance;
        public event Action FacilityUpdated;

        public static FacilityUtil Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FacilityUtil();
                }

                return instance;
            }
        }

        FacilityRepository facilityRepository;

        private FacilityUtil()
        {
            // The repository path is read only once, when Instance is first used.
            facilityRepository = new FacilityRepository(ConfigurationUtil.IxtadorSuiteRepositoryPath, "FacilityConfiguration.xml");
        }

        public Facility GetFacility()
        {
            return facilityRepository.GetFacility();
        }

        public void SaveFacility(Facility facility)
        {
            facilityRepository.Save(facility);
            // Listeners are called only after Save returns, so an exception from Save skips the
            // notification.
            FacilityUpdated?.Invoke();
        }
    }
}
