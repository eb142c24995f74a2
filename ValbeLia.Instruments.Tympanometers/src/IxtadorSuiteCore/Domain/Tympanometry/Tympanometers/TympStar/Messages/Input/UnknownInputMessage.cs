/*
 * Carries raw encoded text as an input message through UnknownMessage, and reports RecordType as
 * int.MinValue whatever the text holds.
 */
using ValbeLia.Instruments.Legacy.Messages;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input
{
	public class UnknownInputMessage : UnknownMessage, IInputMessage
	{
		#region Ctors

		public UnknownInputMessage(string encodedMessage)
			: base(encodedMessage)
		{}

		#endregion

		#region Properties

		public int RecordType
		{
			get { return int.MinValue; }
		}

		#endregion
	}
}
