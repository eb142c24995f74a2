/*
 * Builds the OAE graph list for a right-ear layout twice. The first build uses an empty session
 * outside design mode and makes no graphs. The second is in design mode, with a session holding
 * one marked left-ear DP test that has no data.
 */
using System.Linq;
using System.Windows;
using TestSupport;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorOAEScreener;
using ValbeLia.IxtadorOAEScreener.Model;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Views.OAE;
using ValbeLia.IxtadorSuiteCore.Views.OAE.Configuration;
using Xunit;

namespace RalvoVex.Tests
{
    /// <summary>
    /// The OAE graph list of a report page, before a session is set and in the report designer.
    /// </summary>
    public class OaeGraphListTests
    {
        static OaeGraphListTests() => MonoWpfTypes.Register();

        [Fact]
        public void TheOaeGraphListBuildsWithoutASessionAndFillsAnEmptyTestsRowsInDesignMode()
        {
            var configuration = new OaeGraphConfiguration { Layout = Ear.Right };
            Assert.Empty(new OaeVariableGraphListViewModel(configuration, new SessionData(), new Size(1000, 600), false).ViewModels);

            var session = new SuiteSession();
            session.Add(new DpTest { Ear = Ear.Left, Protocol = Protocol.DP15_12.RawData, TestType = TestType.DP.Value, Marked = true });
            // The last argument turns design mode on; the test has no data rows yet.
            var graph = new OaeVariableGraphListViewModel(configuration, new SessionData(session), new Size(1000, 600), true).ViewModels.Single();

            // In design mode the empty test is filled with one row for each frequency label of its
            // protocol, in protocol order.
            Assert.Equal(Protocol.ProtocolFrequencyLabelsMapper.Lookup(Protocol.DP15_12.RawData), graph.OaeTestViewModel.OaeScreenerTest.TestDataList.Select(d => d.FrequencyLabel));
        }
    }
}
