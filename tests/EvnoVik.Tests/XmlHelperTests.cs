/*
 * Checks that XmlHelper writes a value by an absolute path under a fresh root and reads it back by
 * that path.
 */
using EvnoVik.Utilities;
using Xunit;

namespace EvnoVik.Tests
{
    public class XmlHelperTests
    {
        [Fact]
        public void AValueWrittenByAnAbsolutePathReadsBackByIt()
        {
            var root = XmlHelper.CreateDocument("Client").DocumentElement;

            XmlHelper.WriteValue(root, "/Client/Session/Id", "S-1");

            Assert.Equal("S-1", XmlHelper.ReadValue(root, "/Client/Session/Id", "none"));
        }
    }
}
