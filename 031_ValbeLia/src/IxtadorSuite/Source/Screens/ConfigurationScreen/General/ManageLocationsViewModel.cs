namespace ValbeLia.IxtadorSuite.Source.Screens.ConfigurationScreen.General
{
    using System;
    using System.Collections.ObjectModel;
    using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

    /// <summary>
    /// The locations page of the session-information lists.
    /// </summary>
    public class ManageLocationsViewModel : ManageSessionInformationListViewModel<Location>
    {
        protected override ObservableCollection<Location> GetItems(IGeneralConfiguration configuration) => configuration.Locations;

        protected override Location CreateItem(string name) => new Location { EntityId = Guid.NewGuid(), Name = name };

        protected override string GetName(Location item) => item.Name;

        protected override void SetName(Location item, string name) => item.Name = name;
    }
}
