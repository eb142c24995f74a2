namespace ValbeLia.IxtadorSuite.Source.Screens.ConfigurationScreen.General
{
    using System;
    using System.Collections.ObjectModel;
    using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

    /// <summary>
    /// The physicians page of the session-information lists.
    /// </summary>
    public class ManagePhysiciansViewModel : ManageSessionInformationListViewModel<Physician>
    {
        protected override ObservableCollection<Physician> GetItems(IGeneralConfiguration configuration) => configuration.Physicians;

        protected override Physician CreateItem(string name) => new Physician { EntityId = Guid.NewGuid(), Name = name };

        protected override string GetName(Physician item) => item.Name;

        protected override void SetName(Physician item, string name) => item.Name = name;
    }
}
