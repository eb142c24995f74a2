using TestSupport;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Xml.Linq;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using Xunit;

namespace IXTADORCore.Tests
{
    public class SerializationTests
    {
        static SerializationTests() => MonoWpfEnums.Register();

        private static ObjectSource Source(XmlSerializer serializer) =>
            new ObjectSource(new XmlDeserializer(XElement.Parse(serializer.XElement.ToString())), CoreObjectFactory.Instance);

        [Fact]
        public void NewerDataVersionIsRefusedWithTheNewerDataMessage()
        {
            var serializer = new XmlSerializer();
            new WideBandNormDataPoint(1000, 1, 2, 3, 4).Serialize(serializer);
            serializer.XElement.SetAttributeValue(SerializableUtil.VersionMoniker, "9.9");

            var exception = Assert.Throws<FrameworkException>(() => new WideBandNormDataPoint(Source(serializer)));

            Assert.Equal(string.Format(SerializableUtil.NewerDataPhrase, WideBandNormDataPoint.Moniker), exception.Message);
            Assert.Contains("newer version", exception.Message);
        }

        [Fact]
        public void CustomSerializablePropertyIsRebuiltFromItsTypedWrapper()
        {
            var margins = new MarginSettings { LeftMargin = 1.5, TopMargin = 2, RightMargin = 3, BottomMargin = 4.25 };
            var serializer = new XmlSerializer("Report");
            serializer.WriteValue("Margins", margins);

            Assert.True(Source(serializer).ChooseSerializable("Margins", out MarginSettings read));

            Assert.Equal(new[] { 1.5, 2, 3, 4.25 }, new[] { read.LeftMargin, read.TopMargin, read.RightMargin, read.BottomMargin });
        }

        [Fact]
        public void VersionsAreReadBackByTheirOwnMonikerAndMissingIsNull()
        {
            var serializer = new XmlSerializer("Session");
            serializer.WriteVersion("1.0");
            SerializableUtil.WriteVersion(serializer, "1.5", "SuiteSession");
            var source = Source(serializer);

            Assert.Equal("1.0", source.ReadVersion());
            Assert.Equal("1.5", source.ReadVersion("SuiteSession"));
            Assert.Null(source.ReadVersion("Other"));
        }

        [Fact]
        public void ValuesReadBackTheSameWhateverTheCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var serializer = new XmlSerializer();
                serializer.WriteValue("Double", 1234.5);
                serializer.WriteValue("Nullable", (double?)0.25);
                serializer.WriteValue("Flag", true);
                serializer.WriteValue("Name", new ShortText("Ann Smith"));
                serializer.WriteValue("Format", AudiogramFormat.HighFrequency);
                serializer.WriteValue("Bytes", new byte[] { 1, 2, 255 });
                var source = Source(serializer);

                Assert.True(source.Choose("Double", out double d));
                Assert.True(source.Choose("Nullable", out double? n));
                Assert.True(source.Choose("Flag", out bool flag));
                Assert.True(source.Choose("Name", out ShortText name));
                Assert.True(source.Choose("Format", out AudiogramFormat format));
                Assert.True(source.Choose("Bytes", out byte[] bytes));
                Assert.False(source.Choose("Missing", out double? missing));

                Assert.Equal(1234.5, d);
                Assert.Equal(0.25, n);
                Assert.True(flag);
                Assert.Equal(new ShortText("Ann Smith"), name);
                Assert.Same(AudiogramFormat.HighFrequency, format);
                Assert.Equal(new byte[] { 1, 2, 255 }, bytes);
                Assert.Null(missing);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
