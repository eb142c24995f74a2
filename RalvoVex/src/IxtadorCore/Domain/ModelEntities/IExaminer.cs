using System;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Domain.ModelEntities
{
	/// <summary>
	/// Interface that all examiners must implement.
	/// </summary>
	public interface IExaminer
	{
		/// <summary>
		/// This ID is the only unique way to identify an examiner object
		/// and is used in the Done Comment. Don't use the examiner name
		/// as the ID because we allow the user change the name of examiners.
		/// </summary>
		Guid EntityId { get; set; }

		/// <summary>
		/// Property that contains the name of the examiner
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// Property that contains the license of the examiner
		/// </summary>
		string License { get; set; }
    }
}
