using System.IO;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.Instruments.Legacy.Messages;
using ValbeLia.Instruments.Legacy.Messages.Encoders;
using Xunit;

namespace IXTADORLegacyCore.Tests
{
    public class RecordFieldTests
    {
        private static string Encode(HexadecimalEncoder encoder, int value)
        {
            var writer = new StringWriter();
            encoder.Encode(writer, value);
            return writer.ToString();
        }

        [Fact]
        public void FourHexadecimalDigitsAreSignedAndTwoAreUnsigned()
        {
            Assert.Equal(-4, new HexadecimalEncoder(4, false).Decode(new StringReader("FFFC")));
            Assert.Equal("8000", Encode(new HexadecimalEncoder(4, false), -32768));
            Assert.Equal(255, new HexadecimalEncoder(2, false).Decode(new StringReader("FF")));
            Assert.Equal("FF", Encode(new HexadecimalEncoder(2, false), -1));
            Assert.Equal(" A", Encode(new HexadecimalEncoder(2, true), 10));
        }

        [Fact]
        public void FieldsAreReadAndWrittenInCreationOrderAndKeepTheirRange()
        {
            var fieldFactory = new FieldFactory(null);
            fieldFactory.Create(out Field<int> count, 2, 0, 12);
            fieldFactory.Create(out Field<string> name, 5);
            fieldFactory.Create(out Field<double?> level, 4, -20.0, 100.0, 0.1);
            fieldFactory.Create(out Field<int?> blank, 3);

            fieldFactory.Decode(new StringReader(" 7Jo    555   "));
            var writer = new StringWriter();
            fieldFactory.Encode(writer);

            Assert.Equal(7, count.Value);
            Assert.Equal("Jo", name.Value);
            Assert.Equal(55.5, level.Value);
            Assert.Null(blank.Value);
            Assert.Equal(" 7Jo    555   ", writer.ToString());
            Assert.Throws<ConstraintException>(() => fieldFactory.Decode(new StringReader("13Jo    555   ")));
        }
    }
}
