/*
 * Binds the generic session-information list editor to locations. Items come from the
 * configuration's Locations collection, and new ones are built from a name alone. Names are read
 * and written through Name. Add, update and delete go to the configuration's location methods.
 */
namespace ValbeLia.IxtadorSuite.Source.Screens.ConfigurationScreen.General
{
    using System.Collections.ObjectModel;
    using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

    /// <summary>
    /// The locations page of the session-information lists.
    /// </summary>
    public class ManageLocationsViewModel : ManageSessionInformationListViewModel<Location>
    {
        protected override ObservableCollection<Location> GetItems(IGeneralConfiguration configuration) => configuration.Locations;

        /// <summary>
        /// Only the name is set; other members keep their defaults.
        /// </summary>
        protected override Location CreateItem(string name) => new Location { Name = name };

        protected override string GetName(Location item) => item.Name;

        protected override void SetName(Location item, string name) => item.Name = name;

        protected override void Add(IGeneralConfiguration configuration, Location item) => configuration.AddLocation(item);

        protected override void Update(IGeneralConfiguration configuration, Location item) => configuration.UpdateLocation(item);

        protected override void Delete(IGeneralConfiguration configuration, Location item) => configuration.DeleteLocation(item);
    }
}
