/*
 * Presents a component configuration as a header plus one view model per configuration item, and
 * passes save, change-check, reset and dispose calls on to every item.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Ixtador.Wpf.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCoreReporting.Interfaces;

namespace ValbeLia.IxtadorCoreReporting.Views
{
    public class ComponentConfigurationViewModel : ViewModel, IReportComponentConfigurationViewModel
    {
        public ComponentConfigurationViewModel(IComponentConfiguration configuration)
        {
            Header = configuration.Header;
            // The items are copied into a new collection once, here; later changes to the
            // configuration's own item list are not seen.
            ConfigurationItems = new ObservableCollection<ConfigurationItemViewModel>(
                configuration.ConfigurationItems.Select(ci => ConfigurationItemViewModel.CreateConfigurationItemViewModel(ci)));
        }

        public ObservableCollection<ConfigurationItemViewModel> ConfigurationItems { get; set; }
        public string Header { get; set; }

        public void SaveChanges()
        {
            foreach (var item in ConfigurationItems)
            {
                item.Save();
            }
        }

        public bool IsChanged()
        {
            // True as soon as one item reports a change; an empty list gives false.
            return ConfigurationItems.Any(x => x.IsChanged());
        }

        public void ResetIsChanged()
        {
            foreach(var item in ConfigurationItems)
                item.ResetIsChanged();
        }

        public bool HasConfigurationItems => ConfigurationItems.Count > 0;

        public override void Dispose()
        {
            base.Dispose();
            foreach (var viewModel in ConfigurationItems)
            {
                viewModel.Dispose();
            }
            // Items are disposed before the list is cleared, so HasConfigurationItems is false
            // afterwards.
            ConfigurationItems.Clear();
        }
    }
}
