using System;
using System.Linq;
using ValbeLia.ElreBex;
using ValbeLia.ElreBex.Model.Components;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using Xunit;

namespace ElreBexComponents.Tests
{
    public class PluginDiscoveryTests
    {
        /// <summary>
        /// The report manager lists the component types that MEF finds in the *Components.dll files
        /// beside the program; the designer makes a block from a type when one is dropped on a page
        /// and copies it when one is pasted.
        /// </summary>
        [Fact]
        public void TheCatalogFindsEveryBlockTypeAndEachMakesAndCopiesItsBlock()
        {
            var types = Plugins.Container.GetExportedValues<IReportComponentType>().ToList();

            Assert.Equal(new[]
                {
                    "ApprovalBlock", "ClinicalComments", "DateTime", "FacilityInformation", "Graphic", "Line", "Logo", "OaeTestInformation",
                    "PageNumber", "PatientInformation", "SessionComments", "SessionDateTime", "Text", "UserDefinedFields"
                },
                types.Select(t => t.Name).OrderBy(n => n, StringComparer.Ordinal));
            Assert.All(types.Where(t => t.GetType().Assembly == typeof(GeneralObjectFactory).Assembly),
                t => Assert.Same(GeneralReportCategory.Instance, t.Category));
            Assert.Equal("Text area", types.Single(t => t.Name == "Text").Label);
            foreach (var type in types)
            {
                var block = type.CreateReportComponent();
                Assert.Equal(type.Name, block.ReportComponentType.Name);
                Assert.IsType(block.GetType(), type.CopyReportComponent(block));
            }

            var text = (TextComponent)types.Single(t => t.Name == "Text").CreateReportComponent();
            text.Configuration.Text = "Normal";
            var copy = (TextComponent)text.ReportComponentType.CopyReportComponent(text);
            Assert.Equal("Normal", copy.Configuration.Text);
            copy.Configuration.Text = "Mild loss";
            Assert.Equal("Normal", text.Configuration.Text);
        }
    }
}
