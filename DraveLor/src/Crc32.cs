using System.IO;

namespace Common
{
    /// <summary>
    /// CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320, seed and final XOR 0xFFFFFFFF) of the install
    /// package's XML and of the blocks that are sent to the device.
    /// </summary>
    public class Crc32
    {
        private static readonly uint[] Table = CreateTable();

        public static uint GetCrc32(byte[] data)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in data)
            {
                crc = Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFFu;
        }

        public uint GetCrc32(Stream stream)
        {
            var crc = 0xFFFFFFFFu;
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                crc = Table[(crc ^ (uint)b) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFFu;
        }

        private static uint[] CreateTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < table.Length; i++)
            {
                var entry = i;
                for (var bit = 0; bit < 8; bit++)
                {
                    entry = (entry & 1) != 0 ? 0xEDB88320u ^ (entry >> 1) : entry >> 1;
                }
                table[i] = entry;
            }
            return table;
        }
    }
}
