/*
 * Checks that an EnabledItemSelector selects by choice only a listed, enabled item, and that a
 * refused choice keeps the earlier selection.
 */
using ValbeLia.IxtadorSuiteCore.Framework;
using Xunit;

namespace RalvoVex.Tests
{
    public class EnabledItemSelectorTests
    {
        [Fact]
        public void OnlyAnEnabledChoiceIsSelectedByChoiceAndARefusalKeepsTheSelection()
        {
            var selector = new EnabledItemSelector<string>(new[] { "226", "678", "1000" }, "{0} Hz");
            selector.SelectItem("1000");
            selector.EnableItem("678", false);

            Assert.False(selector.SelectEnabled("678"));
            // Names come from the "{0} Hz" format, so the kept "1000" reads "1000 Hz".
            Assert.Equal("1000 Hz", selector.SelectedItem.Name);
            selector.EnableItem("678", true);
            Assert.True(selector.SelectEnabled("678"));
            Assert.Equal("678", selector.SelectedItem.Value);
            Assert.False(selector.SelectEnabled("800"));
        }
    }
}
