using System;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.General;
using ValbeLia.IxtadorSuite.Source.Screens.ConfigurationScreen.General;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using Xunit;

namespace IxtadorSuite.Tests
{
    /// <summary>
    /// The configuration dialog over the suite's configuration: OK stores what its pages changed, and
    /// a session-information list refuses an entry without a name, and while one list is edited the
    /// other lists' tabs are disabled.
    /// </summary>
    public class ConfigurationScreenTests
    {
        /// <summary>
        /// The dialog's OK has each page store its changes; the whole dialog is not built here, as its
        /// device page lists the serial ports through WMI, which Mono lacks. The general page stores
        /// its own choices and the session-information lists edited from it.
        /// </summary>
        [Fact]
        public void TheGeneralPageStoresWhatItAndTheSessionInformationListsChanged()
        {
            var primaryEar = Configuration.Instance.GeneralConfiguration.PrimaryEar;
            var examiners = new ManageExaminersViewModel();
            var name = "Dr Example " + Guid.NewGuid().ToString("N");
            using (new NoInstruments())
            using (var page = new GeneralViewModel((IReportManagerPlugin)ProgramTests.LoadReportManager()))
            {
                page.PrimaryEar.Value = page.PrimaryEar.ValueChoices.First(choice => choice != page.PrimaryEar.Value);
                examiners.New();
                examiners.ItemName = name;
                Assert.True(examiners.Save());

                try
                {
                    page.SaveChanges(false);

                    var stored = Configuration.Instance.GeneralConfiguration;
                    Assert.NotEqual(primaryEar, stored.PrimaryEar);
                    Assert.Contains(stored.Examiners, examiner => examiner.Name == name);
                    Assert.Same(stored.Examiners, examiners.Items);
                }
                finally
                {
                    var stored = Configuration.Instance.GeneralConfiguration;
                    stored.PrimaryEar = primaryEar;
                    stored.Examiners.Remove(stored.Examiners.First(examiner => examiner.Name == name));
                }
            }
        }

        [Fact]
        public void AnEntryWithoutANameIsRefused()
        {
            var locations = new ManageLocationsViewModel();
            var count = locations.Items.Count;
            locations.New();
            locations.ItemName = "  ";

            Assert.False(locations.Save());
            Assert.Equal(ManageMode.New, locations.ManageMode);
            Assert.Equal(count, locations.Items.Count);
        }

        [Fact]
        public void WhileOneListIsEditedOnlyItsTabStaysEnabled()
        {
            using (var lists = new ManageSessionInformationListsViewModel())
            {
                lists.ManageExaminersViewModel.Edit();
                lists.ManageExaminersViewModel.ItemName = "Dr Example";

                Assert.True(lists.IsExaminerTabEnabled);
                Assert.False(lists.IsLocationTabEnabled);

                lists.ManageExaminersViewModel.Cancel();
                Assert.True(lists.IsExaminerTabEnabled && lists.IsLocationTabEnabled && lists.IsReliabilityTabEnabled && lists.IsPhysicianTabEnabled);
            }
        }
    }
}
