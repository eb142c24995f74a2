/*
 * Field factory preset with one shared encoder source: every OutputFieldFactory hands the same
 * static FieldEncoders to its base, which forwards each CreateEncoder<T> request to
 * OutputEncoderFactory.Instance.
 */
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output.Encoders;
using ValbeLia.Instruments.Legacy.Messages;

namespace ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output
{
	public class OutputFieldFactory : FieldFactory
	{
		public OutputFieldFactory()
			: base(OutputFieldEncoders)
		{
		}



		static readonly IEncoderFactory OutputFieldEncoders = new FieldEncoders();



		class FieldEncoders : IEncoderFactory
		{
			public IEncoder<TType> CreateEncoder<TType>() => SpecificEncoderFactory.CreateEncoder<TType>();

			static readonly IEncoderFactory SpecificEncoderFactory = OutputEncoderFactory.Instance;
		}
	}
}
