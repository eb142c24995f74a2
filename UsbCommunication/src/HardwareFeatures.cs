/*
 * Looks up two per-product transfer flags by USB product ID; any ID not listed takes the default
 * branch.
 */
namespace ZALNERO.Common.UsbCommunication
{
	internal static class HardwareFeatures
	{
		public static bool GetSupportsUnevenBulk(int productId)
		{
			switch (productId)
			{
				case 1:
				case 2:
				case 0xA001:
					return false;
				default:
					return true;
			}
		}

		public static bool GetShortPacketTerminate(int productId)
		{
			switch(productId)
			{
				case 0x13:
					return true;
				default:
					return false;
			}
		}
	}
}
