/*
 * Binds the generic session-information list editor to physicians. Items come from the
 * configuration's Physicians collection, and new ones are built from a name alone. Names are read
 * and written through Name. Add, update and delete go to the configuration's physician methods.
 */
namespace ValbeLia.IxtadorSuite.Source.Screens.ConfigurationScreen.General
{
    using System.Collections.ObjectModel;
    using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

    /// <summary>
    /// The physicians page of the session-information lists.
    /// </summary>
    public class ManagePhysiciansViewModel : ManageSessionInformationListViewModel<Physician>
    {
        protected override ObservableCollection<Physician> GetItems(IGeneralConfiguration configuration) => configuration.Physicians;

        /// <summary>
        /// Only the name is set; other members keep their defaults.
        /// </summary>
        protected override Physician CreateItem(string name) => new Physician { Name = name };

        protected override string GetName(Physician item) => item.Name;

        protected override void SetName(Physician item, string name) => item.Name = name;

        protected override void Add(IGeneralConfiguration configuration, Physician item) => configuration.AddPhysician(item);

        protected override void Update(IGeneralConfiguration configuration, Physician item) => configuration.UpdatePhysician(item);

        protected override void Delete(IGeneralConfiguration configuration, Physician item) => configuration.DeletePhysician(item);
    }
}
