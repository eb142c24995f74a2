/*
 * Combines IMessage and IEncodable and adds an integer record type for input messages.
 */
using ValbeLia.IxtadorCore.Domain.Communication;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input
{
    public interface IInputMessage : IMessage, IEncodable
    {
        int RecordType { get; }
    }
}
