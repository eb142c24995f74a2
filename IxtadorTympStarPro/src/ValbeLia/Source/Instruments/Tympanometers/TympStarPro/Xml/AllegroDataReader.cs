using System;

namespace ValbeLia.Source.Instruments.Tympanometers.TympStarPro.Xml
{
    public class AllegroDataReader : object
    {
        private int m_pointer;
        private byte[] m_data;

        public AllegroDataReader(byte[] data)
        {
            this.m_data = data;
            this.m_pointer = 0;
        }

        public AllegroDataReader(byte[] data, int offset)
        {
            this.m_data = data;
            this.m_pointer = offset;
        }

        public byte NextByte()
        {
            return this.m_data[this.m_pointer++];
        }

        public Int16 NextInt16()
        {
            // Little-endian: bytes 0x34, 0x12 give 0x1234. Running past the end of the array
            // throws IndexOutOfRangeException.
            return (short)(this.m_data[this.m_pointer++] | this.m_data[this.m_pointer++] << 8);
        }

        public UInt16 ReadUInt16()
        {
            return (ushort)(this.m_data[this.m_pointer++] | this.m_data[this.m_pointer++] << 8);
        }

        public Int16[] ReadInt16Array(int size)
        {
            short[] result = new short[size];

            for (int index = 0; index < size; index++)
            {
                result[index] = this.NextInt16();
            }
            return result;
        }

        public UInt16[] ReadUInt16Array(int size)
        {
            ushort[] result = new ushort[size];

            for (int index = 0; index < size; index++)
            {
                result[index] = this.ReadUInt16();
            }
            return result;
        }

        public string ReadString(int length)
        {
            string result = "";
            for (int index = 0; index < length; index ++)
            {
                // Only the low byte of each two-byte character is used; the high byte is skipped.
                UInt16 character = (UInt16)this.m_data[this.m_pointer];
                this.m_pointer += 2;
                result += Convert.ToChar(character);
            }
            // Steps over the two-byte terminator after the characters, so length 3 consumes 8
            // bytes.
            this.m_pointer += 2;

            return result;
        }

        public Guid ReadGuid()
        {
            Guid result = new Guid();
            // The 16 identifier bytes are skipped, and an empty Guid is always returned.
            this.m_pointer += 16;

            return result;
        }

        public DateTime ReadDateTime()
        {
            ushort second = this.ReadUInt16();
            ushort minute = this.ReadUInt16();
            ushort hour = this.ReadUInt16();
            ushort day = this.ReadUInt16();
            ushort month = this.ReadUInt16();
            ushort year = this.ReadUInt16();
            // Three further 16-bit fields follow the stamp and are read only to advance past them,
            // keeping the record 18 bytes long.
            this.ReadUInt16();
            this.ReadUInt16();
            this.ReadUInt16();

            // Year is stored as years since 1900 and month as 0 to 11, so a stored year 124 and
            // month 0 give January 2024. Out-of-range parts make the DateTime constructor throw.
            return new DateTime(year + 1900, month + 1, day, hour, minute, second);
        }
    }
}
