using Ixtador.Wpf.Model;
using TestSupport;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using Xunit;

namespace Ixtador.Wpf.Tests
{
    /// <summary>
    /// No report component holds an integer item, so the item is built here as a configuration builds its items.
    /// </summary>
    public class IntegerItemViewModelTests
    {
        static IntegerItemViewModelTests() => MonoWpfTypes.Register();

        public class Settings
        {
            public IntegerValue Copies { get; set; } = new IntegerValue(2);
        }

        [Fact]
        public void AnIntegerSettingIsEditedAndSaved()
        {
            var settings = new Settings();
            var item = new IntegerConfigurationItem<Settings, IntegerValue>(settings, x => x.Copies, "Copies", "Copies printed", 2, 1, 9);
            var viewModel = (IntegerItemViewModel)ConfigurationItemViewModel.CreateConfigurationItemViewModel(item);
            Assert.Equal(2, viewModel.IntegerValue);
            Assert.Equal(9, viewModel.MaxValue);

            viewModel.IntegerValue = 5;
            // A binding may assign the edited number once more.
            viewModel.IntegerValue = 5;
            Assert.True(viewModel.IsChanged());
            viewModel.Save();

            Assert.Equal(5, settings.Copies.Value);
        }
    }
}
