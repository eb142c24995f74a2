/*
 * Binds the generic session-information list editor to reliabilities. Items come from the
 * configuration's Reliabilities collection, and new ones are built from a name alone. Names are
 * read and written through Name. Add, update and delete go to the configuration's reliability
 * methods.
 */
namespace ValbeLia.IxtadorSuite.Source.Screens.ConfigurationScreen.General
{
    using System.Collections.ObjectModel;
    using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

    /// <summary>
    /// The reliabilities page of the session-information lists.
    /// </summary>
    public class ManageReliabilitiesViewModel : ManageSessionInformationListViewModel<Reliability>
    {
        protected override ObservableCollection<Reliability> GetItems(IGeneralConfiguration configuration) => configuration.Reliabilities;

        /// <summary>
        /// Only the name is set; other members keep their defaults.
        /// </summary>
        protected override Reliability CreateItem(string name) => new Reliability { Name = name };

        protected override string GetName(Reliability item) => item.Name;

        protected override void SetName(Reliability item, string name) => item.Name = name;

        protected override void Add(IGeneralConfiguration configuration, Reliability item) => configuration.AddReliability(item);

        protected override void Update(IGeneralConfiguration configuration, Reliability item) => configuration.UpdateReliability(item);

        protected override void Delete(IGeneralConfiguration configuration, Reliability item) => configuration.DeleteReliability(item);
    }
}
