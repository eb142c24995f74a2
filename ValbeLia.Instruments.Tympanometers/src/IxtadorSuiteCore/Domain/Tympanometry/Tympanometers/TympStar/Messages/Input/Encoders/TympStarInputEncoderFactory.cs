/*
 * Builds one shared encoder registry for TympStar input message fields that holds the request
 * encoder and the record-format encoder. The factory is constructed by the static field
 * initializer of a nested holder class, and the runtime runs that initializer once, even under
 * concurrent first access. Because the constructor is private, Instance is the only way to obtain
 * the factory.
 */
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input.Encoders;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input.Types;
using ValbeLia.Instruments.Legacy.Messages;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input.Encoders
{
    public sealed class TympStarInputEncoderFactory : EncoderFactory
    {
        #region Static members

        public static TympStarInputEncoderFactory Instance
        {
            get { return SingletonHelper.instance; }
        }

        #endregion

        #region Ctors

        private TympStarInputEncoderFactory()
        {
            // Each Instance read first runs that encoder's static constructor, so both encoders
            // already hold their '0'/'1' mappings when they are registered.
            Add(RequestEncoder.Instance);
            Add(RecordFormatEncoder.Instance);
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

            internal static readonly TympStarInputEncoderFactory instance = new TympStarInputEncoderFactory();

            #endregion

            #endregion
        }

        #endregion
    }
}
