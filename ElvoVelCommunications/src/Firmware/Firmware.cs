/*
 * Splits a firmware image into its fixed-size header and the data records that follow it.
 * ExtractHeader must run first, because ExtractDataBlocks takes the record count and record size
 * from the header it returns.
 */
using System.Linq;
using ElvoVel.Communications.DTOs;

namespace ElvoVel.Communications.Firmware
{
    public class Firmware
    {       
        public static FirmwareHeader ExtractHeader(System.Collections.Generic.IEnumerable<byte> firmware)
        {
            var headerBytes = firmware.Take(FirmwareHeader.C_HEADERSIZE);
            // Byte layout: 0 file version, 1 firmware version, 2 revision, 3 to 5 key, 6 to 7 CRC,
            // then two-byte values at offsets 8, 10 and 12.
            FirmwareHeader fwHead = new FirmwareHeader()
            {
                FileVersion = ByteConversions.ToInt(headerBytes.Take(1), true),
                FirmwareVersion = ByteConversions.ToInt(headerBytes.Skip(1).Take(1), true),
                FirmwareRevision = ByteConversions.ToInt(headerBytes.Skip(2).Take(1), true),
                FirmwareKey = headerBytes.Skip(3).Take(3),
                FirmwareCRC = headerBytes.Skip(6).Take(2).ToList(),
                TotalBlocks = ByteConversions.ToInt(headerBytes.Skip(8).Take(2), true),
                RecordBytesSize = ByteConversions.ToInt(headerBytes.Skip(10).Take(2), true),
                TransmittedBlocks = ByteConversions.ToInt(headerBytes.Skip(12).Take(2), true),
            };

            return fwHead;
        }

        public static System.Collections.Generic.List<byte[]> ExtractDataBlocks(System.Collections.Generic.IEnumerable<byte> firmware, FirmwareHeader header)
        {
            System.Collections.Generic.List<byte[]> output = new System.Collections.Generic.List<byte[]>();
            int offset = FirmwareHeader.C_HEADERSIZE;
            // TransmittedBlocks, not TotalBlocks, sets the count. Example: record size 64 and 3
            // blocks read bytes 14 to 77, 78 to 141 and 142 to 205; input that runs out gives
            // shorter or empty arrays.
            for (int i = 1; i <= header.TransmittedBlocks; i++)
            {
                System.Collections.Generic.IEnumerable<byte> block = firmware.Skip(offset).Take(header.RecordBytesSize);
                output.Add(block.ToArray());
                offset += header.RecordBytesSize;
            }

            return output;
        }
    }

}
