using System.Linq;
using ValbeLia.ElreBex.Model.Components;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using Xunit;

namespace ElreBexComponents.Tests
{
    public class BlockCopyTests
    {
        /// <summary>A block pasted on a page is a copy: changing one leaves the other as it was.</summary>
        [Fact]
        public void APastedBlockIsACopyOfItsOwn()
        {
            var types = Plugins.Container.GetExportedValues<IReportComponentType>().ToList();
            var text = (TextComponent)types.Single(t => t.Name == "Text").CreateReportComponent();
            text.Configuration.Text = "Normal";
            var copy = (TextComponent)text.ReportComponentType.CopyReportComponent(text);
            Assert.Equal("Normal", copy.Configuration.Text);
            copy.Configuration.Text = "Mild loss";
            Assert.Equal("Normal", text.Configuration.Text);
        }
    }
}
