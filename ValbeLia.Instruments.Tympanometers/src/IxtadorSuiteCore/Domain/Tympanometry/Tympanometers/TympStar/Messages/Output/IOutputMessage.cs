using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output
{
	/// <summary>
	/// An output message is a message that a TympStar sends.
	/// </summary>
	public interface IOutputMessage : IMessage, IEncodable
	{
		/// <summary>
		/// Gets the <see cref="RecordType"/> of this message.
		/// </summary>
		RecordType RecordType { get; }
		/// <summary>
		/// Position of this record within a transmission.
		/// </summary>
		int SequenceNumber { get; }
	}
}
