/*
 * Builds one shared registry of the encoders that TympStar output message fields use. It includes
 * encoders defined in the other imported namespaces. The factory is constructed once by the static
 * field initializer of a nested holder class, and the private constructor registers every encoder
 * at that time. Instance is the only way to reach the factory.
 */
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input.Encoders;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types;
using ValbeLia.Instruments.Legacy.Messages;
using ValbeLia.Instruments.Legacy.Messages.Encoders;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output.Encoders;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output.Types;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders
{
    public sealed class TympStarOutputEncoderFactory : EncoderFactory
    {
        #region Static members

        public static TympStarOutputEncoderFactory Instance
        {
            get { return SingletonHelper.instance; }
        }

        #endregion

        #region Ctors

        private TympStarOutputEncoderFactory()
        {
            // Each Instance read runs that encoder's type initializer first. Every encoder is
            // therefore already filled with its mappings when it is registered, including those
            // whose field starts as null.
            Add(AdmittanceEncoder.Instance);
            Add(ExecutionEncoder.Instance);
            Add(GradientStatusEncoder.Instance);
            Add(IntensityUnitEncoder.Instance);
            Add(PressureRangeEncoder.Instance);
            Add(PressureRateEncoder.Instance);
            Add(ProbeToneEncoder.Instance);
            Add(RecordTypeEncoder.Instance);
            Add(StimulusEncoder.Instance);
            Add(StimulusStatusEncoder.Instance);
            Add(SweepDirectionEncoder.Instance);
            Add(TestTypeEncoder.Instance);
            Add(TraceTypeEncoder.Instance);
            Add(YAxisScaleEncoder.Instance);
            Add(YAxisScaleReflexEncoder.Instance);
            Add(ScreeningReflexTypeStatusEncoder.Instance);
            Add(ScreeningReflexDataEncoder.Instance);
            Add(CharEncoder.Instance);
        }

        #endregion

        #region Nested class(es)

        private class SingletonHelper
        {
            #region Constructors

            #region Default constructor

			public SingletonHelper()
			{}

            #endregion

            #region Static fields

            /// <summary>
            /// The runtime runs this initializer once, even when several threads touch Instance at
            /// the same time, so only one factory ever exists.
            /// </summary>
            internal static readonly TympStarOutputEncoderFactory instance = new TympStarOutputEncoderFactory();

            #endregion

            #endregion
        }

        #endregion
    }
}
