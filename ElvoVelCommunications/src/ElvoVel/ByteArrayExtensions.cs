/*
 * Extension helpers that copy an index range out of a byte array and render a byte sequence as
 * space-separated decimal text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ElvoVel
{
  /// <summary>
  ///  Extension methods operating on Byte Arrays
  /// </summary>
  public static class ByteArrayExtensions
  {
    /// <summary>
    /// Returns a byte array based on input parameters.
    /// </summary>
    /// <param name="entries">Byte Array to Extract</param>
    /// <param name="startingIdx">Starting index</param>
    /// <param name="requiredAmount">Required amount</param>
    public static byte[] ExtractBytes(this byte[] entries, int startingIdx = 0, int? requiredAmount = null)
    {
      // A null array is returned unchanged as null, skipping every check below.
      if (entries != null)
      {
        var rqAmount = 0;
        if (!requiredAmount.HasValue)
        {
          rqAmount = entries.Length;
        }
        else 
        {
          // The amount is checked only against the array length; startingIdx is checked separately
          // below.
          if (requiredAmount > entries.Length)
          {
            throw new InvalidOperationException($"The length of the array is less than the required amount: {requiredAmount} ");
          }
          rqAmount = requiredAmount.Value;
        }
        // An empty array has upper bound -1, so it throws here even when startingIdx is 0.
        if (startingIdx > entries.GetUpperBound(0))
        {
          throw new InvalidOperationException($"The starting index: {startingIdx} is greater than the upper bound: {entries.GetUpperBound(0)}");
        }
        if (startingIdx < entries.GetLowerBound(0))
        {
          throw new InvalidOperationException($"The starting index: {startingIdx} is less than the lower bound: {entries.GetLowerBound(0)}");
        }

        var collection = new List<byte>();

        // The loop stops at index rqAmount, so it acts as an end index rather than a count: length
        // 5, startingIdx 2 and requiredAmount 4 give elements 2 and 3.
        for (int i = startingIdx; i < rqAmount; i++)
        {
          collection.Add(entries[i]);
        }

        return collection.ToArray();
      }

      return entries;
    }

    public static string ToFormattedString(this IEnumerable<byte> entries)
    {
      var sb = new StringBuilder();

      if (entries != null)
      {

        // Bytes are written in decimal with one space between them, so {1, 255} becomes "1 255".
        for (int i = 0; i < entries.Count() ; i++)
        {
          if (i > 0)
          {
            sb.Append(" ");
          }
          sb.Append(entries.ElementAt(i).ToString());
        }


        return sb.ToString();
      }
      return string.Empty;
    }
  }
}
