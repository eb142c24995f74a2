/*
 * Fixed set of record kinds as shared instances, one per moniker; no others can be made because
 * the constructor is private.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types
{
	/// <summary>
	/// Kind of record the instrument sends, named by the first character of each record. Summary
	/// is the default.
	/// </summary>
	public sealed class RecordType : Enumeration<RecordType>
	{
		#region Static members

		/// <summary>
		/// Static field initializers run before this body even though they are written below it, so
		/// Summary is already set when it becomes the default.
		/// </summary>
		static RecordType()
		{
			DefaultValue = Summary;
		}

		public static readonly RecordType Summary = new RecordType("Summary");
		public static readonly RecordType XyData = new RecordType("XyData");
		public static readonly RecordType EndOfData = new RecordType("EndOfData");
		public static readonly RecordType Error = new RecordType("Error");
		public static readonly RecordType CurrentData = new RecordType("CurrentData");
		public static readonly RecordType UnitIdentifier = new RecordType("UnitIdentifier");
		public static readonly RecordType ModeChange = new RecordType("ModeChange");
		public static readonly RecordType SummaryWithXyData = new RecordType("SummaryWithXyData");
		public static readonly RecordType Query = new RecordType("Query");

		#endregion


		#region Ctors

		private RecordType(string moniker)
			: base(moniker)
		{
		}

		#endregion
	}
}
