/*
 * Reads a tympanogram summary from the stream and exposes its values together with unit codes.
 * Load consumes peak flags, peak pressure, gradient, a baseline immittance vector, ear canal
 * volume and maximum compliance in that fixed order, and assigns the units itself since none are
 * read. The properties then give callers read and write access to the stored values.
 */
using ValbeLia.Source.Instruments.Tympanometers.TympStarPro.Xml;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    public class TympSummary
    {
        /// <summary>
        /// Unit codes stored in the unit fields; Load uses MilliLitre_100, Milli_mho and
        /// Deka_Pascal.
        /// </summary>
        public const short CubicCentiMetre_100 = 1;
        public const short MilliLitre_100 = 2;
        public const short Milli_mho = 3;
        public const short Degree_3600 = 4;
        public const short Deka_Pascal = 5;
        public const short aaa = 6;
        
        public ushort ValidPeakFound;
        public ushort AdcValueOfPeakPressure;
        /// <summary>
        /// Filled from two consecutive signed values, immittance first and then phase.
        /// </summary>
        public ImmittanceVector BaselineMmhos;

		private short EarCanalVolume;
		private short unitForEarCanalVolume;
		private short maxComplianceValue;
		private short unitForMaxCompliance;
		private short peakPressure;
		private short gradient;
		private short gradientUnit;

        public void Load(AllegroDataReader dataReader, ushort probeFrequency)
        {
            ValidPeakFound = dataReader.ReadUInt16();
            AdcValueOfPeakPressure = dataReader.ReadUInt16();
            peakPressure = dataReader.NextInt16();
            // Read unsigned and then cast to short, which wraps values above 32767, so a stored
            // 40000 becomes -25536.
            gradient = (short) dataReader.ReadUInt16();
            // The gradient unit is always set to Deka_Pascal here, whatever the probe frequency.
            gradientUnit = Deka_Pascal;
            BaselineMmhos = new ImmittanceVector();
            BaselineMmhos.ImmittanceValue = dataReader.NextInt16();
            BaselineMmhos.PhaseValue= dataReader.NextInt16();
            EarCanalVolume = dataReader.NextInt16();
            unitForEarCanalVolume = MilliLitre_100; 

            // Both branches read the same next value; only the unit differs, MilliLitre_100 for a
            // 226 Hz probe and Milli_mho for any other frequency.
            if (probeFrequency == 226)
            {
                maxComplianceValue = dataReader.NextInt16();
                unitForMaxCompliance = MilliLitre_100; 
            }
            else
            {
                maxComplianceValue = dataReader.NextInt16();
                unitForMaxCompliance = Milli_mho; 
            }
        }

        /// <summary>
        /// Plain accessors over the loaded fields; a setter replaces the value without changing its
        /// paired unit field.
        /// </summary>
        public short MaxCompliance
        {
            get
            {
                return maxComplianceValue;
            }
            set
            {
                maxComplianceValue = value;
            }
        }

        public short MaxComplianceUnit
        {
            get
            {
                return unitForMaxCompliance;
            }
            set
            {
                unitForMaxCompliance = value;
            }
        }

        public short GradientValue
        {
            get
            {
                return gradient;
            }
            set
            {
                gradient = value;
            }
        }

        public short GradientUnit
        {
            get
            {
                return gradientUnit;
            }
            set
            {
                gradientUnit = value;
            }
        }

        public short EarCanalVolumeValue
        {
            get
            {
                return EarCanalVolume;
            }
            set
            {
                EarCanalVolume = value;
            }
        }

        public short EarCanalVolumeUnit
        {
            get
            {
                return unitForEarCanalVolume;
            }
            set
            {
                unitForEarCanalVolume = value;
            }
        }

        public short PeakPressure
        {
            get
            {
                return peakPressure;
            }
            set
            {
                peakPressure = value;
            }
        }
    }
}
