/*
 * Checks otoscopy tests kept in a session. A session holding both ears' tests is written to XML
 * and rebuilt through the otoscopy and core factories, with images, labels, comments and time
 * stamps intact. Adding a new test for an ear replaces only that ear's test. EarTest builds each
 * test with two details, and the first image's first byte marks which ear it belongs to.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using TestSupport;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorOtoscopy.Domain;
using ValbeLia.IxtadorOtoscopy.Domain.Model;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
using Xunit;

namespace IXTADOROtoscopy.Tests
{
    public class OtoscopyTests
    {
        static OtoscopyTests() => MonoWpfTypes.Register();

        private static readonly DateTime Taken = new DateTime(2024, 5, 6, 9, 41, 12);

        private static Otoscopy EarTest(Ear ear, byte firstByte)
        {
            return new Otoscopy
            {
                Ear = ear,
                CreationDate = Taken,
                OtoscopyDetails = new[]
                {
                    new OtoscopyDetail { Ear = ear, ImageType = ImageType.Canal1, Label = "Canal 1", Image = Convert.ToBase64String(new byte[] { firstByte, 1, 2 }), TimeStamp = Taken, Comments = "wax" },
                    new OtoscopyDetail { Ear = ear, ImageType = ImageType.Other2, Label = "Drum", Image = string.Empty, TimeStamp = Taken.AddMinutes(1) }
                }
            };
        }

        /// <summary>
        /// A session holding both ears' tests is stored and rebuilt through the otoscopy factory
        /// joined with the core one, as the suite's object factory joins them.
        /// </summary>
        [Fact]
        public void SessionWithBothEarsIsWrittenAndReadBackWithItsImages()
        {
            var session = new Session();
            // First bytes 200 and 100 differ, so an image read back under the wrong ear fails.
            session.Add(EarTest(Ear.Right, 200));
            session.Add(EarTest(Ear.Left, 100));

            var factory = new ObjectFactory();
            factory.Add(OtoscopeObjectFactory.Instance);
            factory.Add(CoreObjectFactory.Instance);
            var stored = XElement.Parse(SerializableUtil.Serialize(session));
            Session read;
            using (var source = new ObjectSource(new XmlDeserializer(stored), factory))
            {
                Assert.True(factory.Deserialize(source, out read));
            }

            foreach (var (ear, firstByte) in new[] { (Ear.Right, (byte)200), (Ear.Left, (byte)100) })
            {
                // Single also proves that the read session holds exactly one test per ear.
                var test = read.FindTests<Otoscopy>(t => Equals(t.Ear, ear)).Single();
                Assert.Equal(Taken, test.CreationDate);
                var details = test.OtoscopyDetails.ToList();
                Assert.Equal(new[] { ImageType.Canal1, ImageType.Other2 }, details.Select(d => d.ImageType));
                // Assert.Same requires each detail's ear to be the very instance of its test's
                // ear.
                Assert.All(details, d => Assert.Same(ear, d.Ear));
                Assert.Equal(new byte[] { firstByte, 1, 2 }, Convert.FromBase64String(details[0].Image));
                Assert.Equal(("Canal 1", "wax", Taken), (details[0].Label, details[0].Comments, details[0].TimeStamp));
                // The second detail never had Comments set, and it comes back as an empty string,
                // like its empty image.
                Assert.Equal(("Drum", string.Empty, string.Empty, Taken.AddMinutes(1)), (details[1].Label, details[1].Image, details[1].Comments, details[1].TimeStamp));
            }
        }

        /// <summary>
        /// A session keeps one otoscopy test per ear: a new test replaces the one of its ear only.
        /// </summary>
        [Fact]
        public void NewTestReplacesOnlyTheTestOfItsEar()
        {
            var session = new Session();
            var left = EarTest(Ear.Left, 1);
            session.Add(EarTest(Ear.Right, 1));
            session.Add(left);
            var newRight = EarTest(Ear.Right, 2);

            session.Add(newRight);

            // The replaced right test is removed and the new one is appended after the left, not
            // put in the old place, so the order right, left becomes left, newRight.
            Assert.Equal(new[] { left, newRight }, session.FindTests<Otoscopy>());
        }
    }
}
