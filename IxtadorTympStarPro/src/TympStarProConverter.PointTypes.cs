/*
 * Declares two small point records nested in the converter: a timed reflex sample with impedance,
 * phase and stimulus level, and a timed pressure sample.
 */
namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml {
    public partial class TympStarProConverter {

        internal class ReflexPoint {
            public IxtadorCore.Framework.Millisecond Time { get; set; }
            public double Impedance { get; set; }
            public double Phase { get; set; }
            public double StimulusLevel { get; set; }
        }

        internal class EtfPerforatedPoint {
            public IxtadorCore.Framework.Millisecond Time { get; set; }
            public IxtadorCore.Framework.Pressure Pressure { get; set; }
        }
    }
}
