/*
 * Defines the two request kinds, Send and Query, as a closed set of instances because the
 * constructor is private.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input.Types
{
	public sealed class Request : Enumeration<Request>
	{
		#region Static members

		static Request()
		{
			// Field initializers run before this body, so Send is already set when it becomes the
			// default.
			DefaultValue = Send;
		}

		public static readonly Request Send = new Request("Send");
		public static readonly Request Query = new Request("Query");

		#endregion


		#region Ctors

		private Request(string moniker)
			: base(moniker)
		{
		}

		#endregion
	}
}
