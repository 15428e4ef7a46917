/*
 * Tests that BinaryEndian.combine reads four bytes in each byte order from one stream, with the
 * second call continuing where the first left off.
 */
using System.IO;
using pcx_reader.tools;
using Xunit;

namespace pcx_reader.Tests
{
    public class BinaryEndianTests
    {
        [Fact]
        public void CombineReadsBothByteOrders()
        {
            byte[] bytes = { 0x01, 0x02, 0x03, 0x04, 0x01, 0x02, 0x03, 0x04 };
            using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes)))
            {
                BinaryEndian binEnd = new BinaryEndian();
                Assert.Equal(0x04030201, binEnd.combine(reader, 4, BinaryEndian.ByteOrder.LittleEndian));
                // The first call used up bytes 0 to 3, so this call reads the repeated 01 02 03 04
                // and shifts each one left by 8, which leaves the first byte highest.
                Assert.Equal(0x01020304, binEnd.combine(reader, 4, BinaryEndian.ByteOrder.BigEndian));
            }
        }
    }
}
