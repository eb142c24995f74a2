/*
 * Exception type that carries the version number of a record that cannot be handled.
 */
using System;

namespace ValbeLia.IxtadorOAEScreener.Model
{
	public class RecordNotSupportedException : Exception
	{
		#region Construction
		public RecordNotSupportedException() : base()
		{
		}
		#endregion

		#region Properties
		public uint RecordVersion { get; set; }
		#endregion
	}
}
