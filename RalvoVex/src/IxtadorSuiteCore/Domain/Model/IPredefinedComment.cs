using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Domain.Model
{
	/// <summary>
	/// Represents a predefined comment saved in the Suite.
	/// </summary>
	public interface IPredefinedComment : IEntity
	{
		string Name { get; set; }

		/// <summary>
		/// Comments are grouped by PredefinedCommentType, and their text is stored as RTF.
		/// </summary>
		PredefinedCommentType CommentType { get; set; }

		string RtfText { get; set; }
	}
}
