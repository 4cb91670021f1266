using ElvoVel.Communications;
using Xunit;

namespace ElvoVel.Tests
{
    public class FrameTests
    {
        [Fact]
        public void Crc16()
        {
            var bytes = new byte[] { 0x80, 0x01, 0x18 };
            Assert.Equal(0x314F, bytes.CalcCRC16(0, 3));
        }
    }
}
