using System;
using System.IO;
using System.Linq;
using TestSupport;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml;
using Xunit;

namespace IxtadorTympStarPro.Tests
{
    /// <summary>
    /// An Allegro batch file (binary APX, format version 13) as the batch data manager hands it to
    /// the converter: a right-probe tympanogram whose compliance curve is referenced against the
    /// baseline of its summary.
    /// </summary>
    public class ApxTests
    {
        static ApxTests() => MonoWpfTypes.Register();

        [Fact]
        public void VersionThirteenFileGivesTheTympanogram()
        {
            var folder = Path.Combine(Path.GetTempPath(), "apx-" + Guid.NewGuid().ToString("N"));
            // The converter joins folder and name with a backslash, a plain character on Linux.
            var file = folder + "\\session.apx";
            File.WriteAllBytes(file, ApxFile());
            try
            {
                var battery = TympStarProConverter.FindTestsFromApx(folder, "session.apx");

                Assert.Equal("P17", (string)battery.PatientDemographics.Identifier);
                var tymp = Assert.IsType<DiagnosticTympanometry>(Assert.Single(battery));
                Assert.Equal(ProbeTone.Hz226, tymp.ProbeTone);
                Assert.Equal(new DateTime(2024, 5, 6, 10, 5, 30), tymp.CreationDate);
                Assert.Equal(1.2, tymp.EarCanalVolumeOrC1);
                Assert.Equal(GradientStatus.TympWithDaPa, tymp.GradientStatus);
                Assert.Equal("PRB000042", tymp.ProbeSerialNumber);
                var line = tymp.Lines.Single();
                Assert.Equal(0.82, line.PeakCompliance.Value, 6);
                Assert.Equal(-20, line.PeakPressure.Value);
                Assert.Equal(85, line.PressureGradient);
                Assert.Equal(new[] { 200.0, 194.0, 188.0 }, line.XyPairs.Select(p => p.X));
                Assert.Equal(new[] { 0.2, 0.72, 0.3 }, line.XyPairs.Select(p => Math.Round(p.Y, 6)));
            }
            finally
            {
                File.Delete(file);
            }
        }

        private static byte[] ApxFile()
        {
            var data = new MemoryStream();
            var writer = new BinaryWriter(data);
            writer.Write((ushort)13);
            Text(writer, "PRB000042");
            Text(writer, "P17");
            writer.Write((ushort)0);
            // second, minute, hour, day, month from 0, year from 1900, three spare words
            Words(writer, 30, 5, 10, 6, 4, 124, 0, 0, 0);
            writer.Write(new byte[16]);
            Words(writer, 0, 0, 0, 1, 0, 0, 0);
            for (var i = 0; i < 100; i++)
            {
                writer.Write((short)(i < 3 ? new[] { 300, 820, 400 }[i] : 0));
                writer.Write((short)0);
            }
            // four spare words, a compliance curve is stored, no reflex, baseline mode 0
            Words(writer, 0, 0, 0, 0, 1, 0, 0, 0, 0);
            // probe tone, pressure rate, first stored sample, samples stored
            Words(writer, 226, 200, 0, 3);
            writer.Write((short)200);
            writer.Write((short)-400);
            // summary: valid peak, peak ADC value, peak pressure, gradient, baseline vector,
            // volume and maximum compliance in thousandths
            Words(writer, 1, 0);
            writer.Write((short)-20);
            writer.Write((ushort)85);
            writer.Write((short)100);
            writer.Write((short)0);
            writer.Write((short)1240);
            writer.Write((short)820);
            writer.Write(new byte[200]);
            // reflex results of the probe: tones, single tone, per tone and level, levels, status
            // words and the stored traces
            writer.Write(new byte[2 * (4 + 2 + 4 * 19 + 4 + 3 + 4 * 25)]);
            return data.ToArray();
        }

        private static void Text(BinaryWriter writer, string text)
        {
            foreach (var character in text + "\0")
            {
                writer.Write((ushort)character);
            }
        }

        private static void Words(BinaryWriter writer, params ushort[] words)
        {
            foreach (var word in words)
            {
                writer.Write(word);
            }
        }
    }
}
