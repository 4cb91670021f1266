using System;
using System.Collections.Generic;
using System.Linq;

namespace ElvoVel
{
  /// <summary>
  /// Class to convert different types of bytes
  /// </summary>
  public static class ByteConversions
  {
    /// <summary>
    /// The array is copied to a list before the checksum is computed.
    /// </summary>
    public static int CalcCRC16(this byte[] data, int index, int count) => CalcCRC16(data.ToList(), index, count); 
    /// <summary>
    /// Reflected CRC-16 with polynomial 0x8408 and initial value 0xFFFF. At least one byte is
    /// always read, even when count is zero or less.
    /// </summary>
    public static int CalcCRC16(this List<byte> data, int index, int count)
    {
      int POLY = 0x8408;
      byte dataB = 0;
      int result = 0xFFFF;

      do
      {
        dataB = data[index];
        index++;

        for (int i = 0; i <= 7; i++)
        {
          var nLeastSignificantBit = result & 0x1;
          var nBitFromByte = (dataB & 0x1);
          if (Convert.ToBoolean(nLeastSignificantBit ^ nBitFromByte))
          {
            // The shift binds tighter than the XOR, so this is (result >> 1) ^ POLY.
            result = result >> 1 ^ POLY;
          }
          else
          {
            result = result >> 1;
          }
          dataB >>= 1;
        }
        count = count - 1;
      } while (count > 0);

      // The complement sets the upper 16 bits of the int; the byte swap below masks them off,
      // leaving 0..0xFFFF.
      result = ~result;
      // Byte Swap
      dataB = Convert.ToByte((result >> 8) & 0x00FF);
      // Swapping the bytes puts the first transmitted CRC byte in the high half, matching how
      // CommManager writes it.
      result = ((result << 8) & 0xFF00) | dataB;

      return result;
    }

    /// <summary>
    /// Converts the IEnumerable to a string with a pretty aggregation
    /// </summary>
    /// <param name="src"></param>
    /// <param name="returnAsHex"></param>
    public static string ToAggregate(this IEnumerable<byte> src, bool returnAsHex = false) => returnAsHex ? aggregateHex(src) : aggregate(src);

    private static string aggregateHex(IEnumerable<byte> src) => aggregate(src.Select(x => x.ToHex()).ToArray());
    /// <summary>
    /// Each item is followed by a space, and TrimEnd removes the last one; a null item adds
    /// nothing.
    /// </summary>
    private static string aggregate<T>(IEnumerable<T> src) => src.Aggregate(string.Empty, (agValues, x) => $"{agValues}{x?.ToString() ?? string.Empty} ").TrimEnd();

    /// <summary>
    /// Converts a string to a byte
    /// </summary>
    /// <param name="hex">Hex value to be converted</param>
    public static byte ToByte(this string hex) => Convert.ToByte(hex, 16);

    /// <summary>
    /// Converts byte to Hex
    /// </summary>
    /// <param name="src">Source byte to convert into hex</param>
    public static string ToHex(this byte src) => src.ToString("X2");

    /// <summary>
    /// Converts a sequence of bytes to int, reading it as little endian
    /// unless told otherwise.
    /// </summary>
    /// <param name="src">Sequence of Bytes</param>
    /// <param name="useLittleEndian">Whether the first byte is the least significant</param>
    public static int ToInt(this IEnumerable<byte> src, bool useLittleEndian = true)
    {
      var result = 0;
      var bytes = new List<byte>();

      // With big endian, reversing lets one loop serve both orders. With four or more bytes the
      // top shift can overflow, and bytes past the fourth are lost.
      if(useLittleEndian) bytes = src.ToList();
      else bytes = src.Reverse().ToList();

      for (var i=0; i < bytes.Count; i++)
      {
        var shiftAmount = (bytes[i] << (i * 8));
        result += shiftAmount;
      }

      return result;
    }

    /// <summary>
    /// Converts Int to a two byte array, little endian
    /// unless told otherwise.
    /// </summary>
    /// <param name="src">Value to convert to Byte Array</param>
    /// <param name="useLittleEndian">Whether the first byte is the least significant</param>
    public static byte[] ToBytes(this int src, bool useLittleEndian = true)
    {
      // Only the low 16 bits of src are kept; for example, 0x12345 gives 45 23.
      var returnValue = new byte[2];

      if (useLittleEndian)
      {
        returnValue[0] = (byte)src;
        returnValue[1] = (byte)(src >> 8);
      }
      else
      {
        returnValue[0] = (byte)(src >> 8);
        returnValue[1] = (byte)src;
      }
      
      return returnValue;
    }

    /// <summary>
    /// Tokens are split on single spaces only, so a double space yields an empty token that fails
    /// to parse.
    /// </summary>
    public static IEnumerable<byte> ToByteCommand(this string src) => src.Split(' ').Select((h) => h.ToByte());
  }
}
