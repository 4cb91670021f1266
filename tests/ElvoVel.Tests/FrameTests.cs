/*
 * Checks the framing rules the device link depends on, with no hardware involved. A fake
 * IDeviceCommunicator queues a chosen reply frame each time something is written, and CommManager
 * or ZENTAZO then reads that reply back. The frame helper builds frames the way the unit does, so
 * a test can compare what was sent, corrupt one byte to cause a CRC error, or feed in a tool info
 * reply. The firmware test takes an image from StandIns.Rules and checks how its header and
 * 128-byte blocks are cut apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElvoVel.Communications;
using ElvoVel.Communications.Exceptions;
using Xunit;
using FirmwareFile = ElvoVel.Communications.Firmware.Firmware;

namespace ElvoVel.Tests
{
    /// <summary>
    /// The rules the device link rests on: CommManager's frame and CRC, the firmware file's header
    /// and blocks, and ZENTAZO's reading of a tool info reply.
    /// </summary>
    public class FrameTests
    {
        /// <summary>A link that records what is written and answers with the given reply frame.</summary>
        class Link : IDeviceCommunicator
        {
            /// <summary>
            /// Bytes waiting to be read; every write adds a whole reply to them.
            /// </summary>
            readonly Queue<byte> _rx = new Queue<byte>();
            /// <summary>
            /// Builds the reply from the full buffer passed to Write, not only from the written
            /// slice.
            /// </summary>
            readonly Func<byte[], byte[]> _reply;
            /// <summary>
            /// One entry per Write, holding only the bytes from index up to index plus length.
            /// </summary>
            public readonly List<byte[]> Sent = new List<byte[]>();
            public Link(Func<byte[], byte[]> reply) { _reply = reply; }
            public int BaudRate { get; set; }
            public int DataBits { get; set; }
            public string PortName { get; set; }
            public int ReceivedBytesThreshold { get; set; }
            public int BytesToRead => _rx.Count;
            public int ReadBufferSize { get; set; }
            public int ReadTimeout { get; set; }
            public int WriteBufferSize { get; set; }
            public int WriteTimeout { get; set; }
            public bool IsOpen { get; private set; }
            public Task Open() { IsOpen = true; return Task.FromResult(0); }
            public void Close() => IsOpen = false;
            public void DiscardInBuffer() => _rx.Clear();
            public void DiscardOutBuffer() { }
            public void Dispose() { }
            public Task Write(byte[] buffer, int index, int length)
            {
                Sent.Add(buffer.Skip(index).Take(length).ToArray());
                // An empty reply adds nothing, so nothing is ever available to read.
                foreach (var b in _reply(buffer)) _rx.Enqueue(b);
                return Task.FromResult(0);
            }
            public int Read(byte[] buffer, int offset, int length)
            {
                // Queue.Dequeue throws InvalidOperationException when more bytes are asked for
                // than are queued.
                for (int i = 0; i < length; i++) buffer[offset + i] = _rx.Dequeue();
                return length;
            }
        }

        /// <summary>A frame as the unit sends it: header, payload, CRC (high byte first).</summary>
        static byte[] frame(params byte[] payload)
        {
            // A payload under 256 bytes gets 0x80 and its length; a longer one puts bits 8 and up
            // into the first byte, so 300 bytes give 0xA1 and then 44 (300 mod 256).
            var header = payload.Length < 256 ? new byte[] { 0x80, (byte)payload.Length } : new byte[] { (byte)(0xA0 + (payload.Length >> 8)), (byte)payload.Length };
            var bytes = header.Concat(payload).ToArray();
            // The CRC covers the header and the payload together.
            var crc = bytes.CalcCRC16(0, bytes.Length);
            return bytes.Concat(new[] { (byte)(crc >> 8), (byte)crc }).ToArray();
        }

        static async Task<List<byte>> exchange(Link link, byte[] command)
        {
            var manager = new CommManager(link);
            await manager.OpenLink("COM1");
            // DecCommand frames the command, sends it, and returns the reply's payload with the
            // header and CRC stripped, as FramesAndReplies expects; 500 is its timeout.
            return await manager.DecCommand(command, 500);
        }

        [Fact]
        public void Crc16()
        {
            // CRC of header 0x80, length 1 and payload 0x18, starting at offset 0 over 3 bytes.
            Assert.Equal(0x314F, new byte[] { 0x80, 0x01, 0x18 }.CalcCRC16(0, 3));
        }

        [Fact]
        public void BytesAsText()
        {
            Assert.Equal("10 255", new byte[] { 10, 255 }.ToFormattedString());
            // A null sequence gives an empty string instead of throwing.
            Assert.Equal("", ((IEnumerable<byte>)null).ToFormattedString());
        }

        [Fact]
        public async Task FramesAndReplies()
        {
            var link = new Link(tx => frame(0x98, 1, 2));
            var longCommand = Enumerable.Repeat((byte)0x16, 300).ToArray();

            // A 300-byte command needs the long header form; the reply payload comes back without
            // its frame.
            Assert.Equal(new byte[] { 0x98, 1, 2 }, await exchange(link, longCommand));
            Assert.Equal(frame(longCommand), link.Sent.Single());
            // The first byte of the long header is 0xA0 plus 1, since 300 >> 8 is 1.
            Assert.Equal(0xA1, link.Sent.Single()[0]);

            var corrupt = frame(0x98, 1, 2);
            // Byte 3 is the payload byte 0x01; flipping it to 0xFE makes the stored CRC wrong.
            corrupt[3] ^= 0xFF;
            await Assert.ThrowsAsync<CRCError>(() => exchange(new Link(tx => corrupt), new byte[] { 0x18 }));
            // A reply with payload 0xC3 0x02 must be reported as DeviceAsleepException.
            await Assert.ThrowsAsync<DeviceAsleepException>(() => exchange(new Link(tx => frame(0xC3, 0x02)), new byte[] { 0x18 }));
            // With nothing to read, the exchange must end in TimeOutWritingData.
            await Assert.ThrowsAsync<TimeOutWritingData>(() => exchange(new Link(tx => new byte[0]), new byte[] { 0x18 }));
        }

        [Fact]
        public void FirmwareHeaderAndBlocks()
        {
            // Version 1.8 of 3 blocks of 128 bytes; counts are little endian.
            var image = StandIns.Rules("firmware_image(1, 8, 3)").ToList();
            var header = FirmwareFile.ExtractHeader(image);

            // File version 1, firmware 1.8, 3 blocks of 128 bytes, and 3 blocks to send.
            Assert.Equal(new[] { 1, 1, 8, 3, 128, 3 }, new[] { header.FileVersion, header.FirmwareVersion, header.FirmwareRevision, header.TotalBlocks, header.RecordBytesSize, header.TransmittedBlocks });
            // The firmware key is bytes 3 to 5 and the firmware CRC bytes 6 and 7; block data
            // starts after a 14-byte header.
            Assert.Equal(image.Skip(3).Take(3), header.FirmwareKey);
            Assert.Equal(image.Skip(6).Take(2), header.FirmwareCRC);

            // Cuts the image to the header, two full blocks and 10 bytes, so the last block comes
            // out short instead of being padded or dropped.
            var blocks = FirmwareFile.ExtractDataBlocks(image.Take(14 + 128 * 2 + 10).ToList(), header);
            Assert.Equal(new[] { 128, 128, 10 }, blocks.Select(b => b.Length));
            // Block 1 is the 128 bytes starting at 14 + 128 = 142.
            Assert.Equal(image.Skip(14 + 128).Take(128), blocks[1]);
        }

        [Theory]
        [InlineData('A', "A1710042")]
        [InlineData('Z', "Z110A002A")]
        public async Task ToolInfoReply(char series, string serial)
        {
            // 98, type ZENTAZO, status OK, version 2.5, partition 2, swap bit 1, series, serial bytes.
            var reply = frame(0x98, 8, 0, 2, 5, 2, 1, (byte)series, 17, 10, 0, 42);
            // The fake link answers every write with the same reply frame, so the command ZENTAZO
            // sends does not matter here.
            var info = await new ZENTAZO(new Link(tx => reply)).GetToolInfo("COM1");

            // The series byte decides how bytes 17, 10, 0, 42 are written: 'A' gives decimal 17,
            // 10 and 0042, while 'Z' gives hex 11, 0A and 002A.
            Assert.Equal(serial, info.SerialNumber);
            Assert.Equal("ZENTAZO # " + serial, info.ToolName);
            Assert.Equal(new Version(2, 5), info.FirmwareVersionFormatted);
            // Major 2 and minor 5 are each padded to two digits.
            Assert.Equal("0205", info.FirmwareVersionString);
            Assert.Equal(ToolInfo.FirmwareStatusType.OK, info.FirmwareStatus);
            // Partition 2 and swap bit 1 come straight from the two bytes after the version.
            Assert.Equal(new[] { 2, 1 }, new[] { info.ActivePartition, info.PartitionBitValue });
        }
    }
}
