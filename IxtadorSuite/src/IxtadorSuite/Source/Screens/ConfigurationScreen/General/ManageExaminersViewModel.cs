/*
 * Binds the generic session-information list editor to examiners. Items come from the
 * configuration's Examiners collection, and new ones are built from a name alone. Names are read
 * and written through Name. Add, update and delete go to the configuration's examiner methods.
 */
namespace ValbeLia.IxtadorSuite.Source.Screens.ConfigurationScreen.General
{
    using System.Collections.ObjectModel;
    using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
    using Examiner = ValbeLia.IxtadorCore.Domain.ModelEntities.Examiner;

    /// <summary>
    /// The examiners page of the session-information lists.
    /// </summary>
    public class ManageExaminersViewModel : ManageSessionInformationListViewModel<Examiner>
    {
        protected override ObservableCollection<Examiner> GetItems(IGeneralConfiguration configuration) => configuration.Examiners;

        /// <summary>
        /// Only the name is set; other members keep their defaults.
        /// </summary>
        protected override Examiner CreateItem(string name) => new Examiner { Name = name };

        protected override string GetName(Examiner item) => item.Name;

        protected override void SetName(Examiner item, string name) => item.Name = name;

        protected override void Add(IGeneralConfiguration configuration, Examiner item) => configuration.AddExaminer(item);

        protected override void Update(IGeneralConfiguration configuration, Examiner item) => configuration.UpdateExaminer(item);

        protected override void Delete(IGeneralConfiguration configuration, Examiner item) => configuration.DeleteExaminer(item);
    }
}
