using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
	/// <summary>
	/// Enumeration of default view choices.
	/// </summary>
	public class DefaultViews : Enumeration<DefaultViews>
	{
		/// <summary>
		/// Private so Dual and Merged stay the only instances.
		/// </summary>
		private DefaultViews(string moniker, string linguaFranca) : base(moniker, linguaFranca) { }

		/// <summary>
		/// Represents the separate study views choice.  
		/// </summary>
		public static readonly DefaultViews Dual = new DefaultViews("Dual", Resources.DualViewPhrase);

		/// <summary>
		/// Represents the combined study view choice.  
		/// </summary>
		public static readonly DefaultViews Merged = new DefaultViews("Merged", Resources.CombinedViewPhrase);

		/// <summary>
		/// Runs after the field initializers, so Dual already exists when it becomes the default.
		/// </summary>
		static DefaultViews()
		{
			DefaultValue = Dual;
		}
	}
}
