namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
	/// <summary>
	/// XML strings that identify predefined comments.
	/// </summary>
	public class PredefinedCommentXmlMonikers
	{
		/// <summary>
		/// Xml string for Element root.
		/// </summary>
		public const string ElementRepositoryRoot = "PredefinedCommentRepository";

		/// <summary>
		/// Xml string for Element root exported PredefinedComments.
		/// </summary>
		public const string ElementExportedPredefinedComments = "ExportedPredefinedComments";

		/// <summary>
		/// Xml string for Element PredefinedComment.
		/// </summary>
		public const string ElementPredefinedComment = "PredefinedComment";

		/// <summary>
		/// Xml string for Element Rtf Text.
		/// </summary>
		public const string ElementRtfText = "RtfText";

		/// <summary>
		/// Xml string for Element Name.
		/// </summary>
		public const string AttributeName = "Name";

		/// <summary>
		/// Xml string for Entity Id.
		/// </summary>
		public const string AttributeEntityId = "EntityId";

		/// <summary>
		/// Xml string for Element Type.
		/// </summary>
		public const string AttributeType = "Type";
	}
}
