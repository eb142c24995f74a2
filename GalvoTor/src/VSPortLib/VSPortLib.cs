/*
 * Declares an interop delegate for OnRxChar events, passing an int Count.
 */
using System.Runtime.InteropServices;

namespace VSPortLib
{

	[TypeIdentifier("5bfd1f7e-4a0a-4de1-9ba3-a9e71c22ccd7", "VSPortLib._IVSPortAxEvents_OnRxCharEventHandler")]
	public delegate void _IVSPortAxEvents_OnRxCharEventHandler([In] int Count);
}
