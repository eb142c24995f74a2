/*
 * Defines the two record formats, Summary and SummaryAndGraphic, as a closed set of instances
 * because the constructor is private.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input.Types
{
	public sealed class RecordFormat : Enumeration<RecordFormat>
	{
		#region Static members

		static RecordFormat()
		{
			// Static field initializers run before this body, so Summary already exists when it
			// becomes the default.
			DefaultValue = Summary;
		}

		public static readonly RecordFormat Summary = new RecordFormat("Summary");
		public static readonly RecordFormat SummaryAndGraphic = new RecordFormat("SummaryAndGraphic");

		#endregion


		#region Ctors

		private RecordFormat(string moniker)
			: base(moniker)
		{
		}

		#endregion
	}
}
