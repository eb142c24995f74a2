/*
 * Each test writes a current test, then uses StoredAs to change the version attribute and strip
 * attributes, so reading takes the older-version path. The test then checks the value the upgrade
 * supplies. The refused case reads through an ObjectSource over the factory, so both the
 * constructor's exception and the factory's result can be checked.
 */
using System.Linq;
using System.Xml.Linq;
using TestSupport;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorTympanometry.Domain;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using Xunit;

namespace IXTADORTympanometry.Tests
{
    /// <summary>
    /// Records stored by older versions are read through the VersionNNToVersionMM choosers, which
    /// fill in what the old format lacked; a newer version is refused.
    /// </summary>
    public class VersionUpgradeTests
    {
        static VersionUpgradeTests() => MonoWpfTypes.Register();

        /// <summary>
        /// The element of a new test, rewritten to look as an older version stored it.
        /// </summary>
        private static XElement StoredAs(ISerializable test, string version, params string[] attributesItLacked)
        {
            var stored = Stored.Write(test);
            // The attribute name comes from SerializableUtil.VersionMoniker, so the reader sees
            // the given version.
            stored.SetAttributeValue(SerializableUtil.VersionMoniker, version);
            foreach (var name in attributesItLacked)
            {
                // Setting an XElement attribute to null removes it, so the record lacks the
                // attribute just as an older record would.
                stored.SetAttributeValue(name, null);
            }
            return stored;
        }

        [Theory]
        [InlineData("1.0", true)]
        [InlineData("1.2", true)]
        [InlineData("1.3", false)]
        [InlineData("1.5", false)]
        public void OldDiagnosticTestsGetAutoBaselineAndUpToVersion12TheirYAxisScale(string version, bool readsYAxisScale)
        {
            // The baseline and both axis bounds are removed, and only the Scale3 moniker is kept.
            // For 1.0 and 1.2 it gives -1 and 7. For 1.3 and 1.5 it is ignored and both bounds
            // stay NaN. BaselineConfiguration becomes Auto in every case.
            var stored = StoredAs(new DiagnosticTympanometry(), version, "BaselineConfiguration", "YAxisMinimum", "YAxisMaximum");
            stored.SetAttributeValue("YAxisScale", YAxisScale.Scale3.Moniker);

            var read = Stored.Read<DiagnosticTympanometry>(stored);

            Assert.Same(BaselineConfiguration.Auto, read.BaselineConfiguration);
            Assert.Equal(readsYAxisScale ? -1.0 : double.NaN, read.YAxisMinimum);
            Assert.Equal(readsYAxisScale ? 7.0 : double.NaN, read.YAxisMaximum);
            // Values filled in by the upgrade must not mark the read test as changed.
            Assert.False(read.IsChanged());
        }

        [Fact]
        public void AStoredBaselineConfigurationIsKeptByTheUpgrade()
        {
            // At 1.4 nothing is removed, so the stored NegativeTail wins over the Auto default.
            var stored = StoredAs(new DiagnosticTympanometry { BaselineConfiguration = BaselineConfiguration.NegativeTail }, "1.4");

            Assert.Same(BaselineConfiguration.NegativeTail, Stored.Read<DiagnosticTympanometry>(stored).BaselineConfiguration);
        }

        [Fact]
        public void OldScreeningTestsTakeTheirOriginalBaselineFromTheBaselineStatus()
        {
            // With OrigBaselineStatus missing at 1.1, the upgrade copies it from the stored
            // BaselineStatus of On.
            var stored = StoredAs(new ScreeningTympanometry { BaselineStatus = OnOff.On }, "1.1", "OrigBaselineStatus", "BaselineConfiguration");

            var read = Stored.Read<ScreeningTympanometry>(stored);

            Assert.Same(OnOff.On, read.OrigBaselineStatus);
            Assert.Same(BaselineConfiguration.Auto, read.BaselineConfiguration);
        }

        [Fact]
        public void Version10EtfLinesTakeTheSweepAndAdmittanceOfTheFirstLine()
        {
            var test = new EtfIntactTympanometry();
            test.Add(new DiagnosticLine { SweepDirection = SweepDirection.NegativeToPositive, AdmittanceStatus = AdmittanceStatus.B });
            // Only the first line has a sweep direction and status. At 1.0 both lines come back
            // with them, and neither line is dropped.
            test.Add(new DiagnosticLine());
            var stored = StoredAs(test, "1.0");

            var read = Stored.Read<EtfIntactTympanometry>(stored);

            Assert.All(read.Lines, line => Assert.Same(SweepDirection.NegativeToPositive, line.SweepDirection));
            Assert.All(read.Lines, line => Assert.Same(AdmittanceStatus.B, line.AdmittanceStatus));
            Assert.Equal(2, read.Lines.Count());
        }

        [Fact]
        public void OldPerforatedEtfTestsReadTheirYAxisScale()
        {
            var stored = StoredAs(new EtfPerforatedTympanometry(), "1.1", "YAxisMinimum", "YAxisMaximum");
            // At 1.1, Scale5 gives -2.5 and 15 for a perforated ETF test.
            stored.SetAttributeValue("YAxisScale", YAxisScale.Scale5.Moniker);

            var read = Stored.Read<EtfPerforatedTympanometry>(stored);

            Assert.Equal(new[] { -2.5, 15 }, new[] { read.YAxisMinimum, read.YAxisMaximum });
        }

        [Fact]
        public void ANewerVersionIsRefusedWithTheNewerDataMessage()
        {
            var stored = StoredAs(new DiagnosticTympanometry(), "9.9");

            // The same source is used twice. The constructor throws a FrameworkException whose
            // message is NewerDataPhrase formatted with the moniker, while the factory's
            // Deserialize returns false instead of throwing.
            using (var source = new ObjectSource(new XmlDeserializer(stored), TympanometryObjectFactory.Instance))
            {
                var refused = Assert.Throws<FrameworkException>(() => new DiagnosticTympanometry(source));
                Assert.Equal(string.Format(SerializableUtil.NewerDataPhrase, DiagnosticTympanometry.Moniker), refused.Message);
                Assert.False(TympanometryObjectFactory.Instance.Deserialize(source, out ITest _));
            }
        }
    }
}
