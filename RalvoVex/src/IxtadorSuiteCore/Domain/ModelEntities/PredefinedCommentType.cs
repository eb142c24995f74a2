using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
	/// <summary>
	/// Types of Predefined comments
	/// </summary>
	public class PredefinedCommentType : Enumeration<PredefinedCommentType>
	{
		/// <summary>
		/// Predefined comment name for session (imported) comments.
		/// </summary>
		public const string SessionName = "Session";

		/// <summary>
		/// Predefined comment name for clinical comments.
		/// </summary>
		public const string ClinicalName = "Clinical";

		/// <summary>
		/// Session level comments.
		/// </summary>
		public static readonly PredefinedCommentType Session;

		/// <summary>
		/// Clinical level comments.
		/// </summary>
		public static readonly PredefinedCommentType Clinical;

		/// <summary>
		/// Session and Clinical are built before DefaultValue is assigned, so DefaultValue is never
		/// null; PredefinedComment's empty constructor takes Session from it.
		/// </summary>
		static PredefinedCommentType()
		{
			Session = new PredefinedCommentType(SessionName);
			Clinical = new PredefinedCommentType(ClinicalName);
			DefaultValue = Session;
		}

		/// <summary>
		/// Private so Session and Clinical stay the only instances.
		/// </summary>
		private PredefinedCommentType(string moniker)
			: base(moniker) { }
	}
}
