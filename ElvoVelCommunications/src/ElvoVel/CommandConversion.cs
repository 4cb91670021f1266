using System.Collections.Generic;
using System.Linq;

namespace ElvoVel
{
  /// <summary>
  /// A helper class for converting commands.
  /// </summary>
  public static class CommandConversion
  {
    public static string  CommandToString(this IEnumerable<byte> src)
    {
      // Bytes are joined without a separator; for example, {0x0A, 0xFF} gives "0AFF".
      var concatenated = string.Join(string.Empty, src.Select(s => s.ToString("X02")));

      return concatenated;
    }
  }
}
