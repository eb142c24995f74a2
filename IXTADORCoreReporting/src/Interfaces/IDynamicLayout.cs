/*
 * Declares a layout pass given an initial size, header flag and overflow flag.
 */
using System.Windows;

namespace ValbeLia.IxtadorCoreReporting.Interfaces
{
	public interface IDynamicLayout
	{
		void Layout(Size initialSize, bool displayHeader, bool useOverflowLayout);
	}
}
