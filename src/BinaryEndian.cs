using System.IO;

namespace pcx_reader.tools
{
    class BinaryEndian
    {
        public enum ByteOrder
        {
            LittleEndian,
            BigEndian
        }

        // Reads count bytes from the reader's current position and joins them into one int.
        public int combine(BinaryReader reader, int count, ByteOrder order)
        {
            int result = 0;
            for (int i = 0; i < count; i++)
            {
                int value = reader.ReadByte();
                if (order == ByteOrder.LittleEndian)
                    result |= value << (8 * i);
                else
                    result = (result << 8) | value;
            }
            return result;
        }
    }
}
