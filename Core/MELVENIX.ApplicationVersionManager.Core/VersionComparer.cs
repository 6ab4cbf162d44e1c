namespace MELVENIX.ApplicationVersionManager.Core
{
  using System;

  /// <summary>
  /// Compares version numbers such as "11.2-00" or "8.1": part by part, numbers as numbers, any
  /// other text ordinally; a version with more parts is the newer when the common parts are equal.
  /// </summary>
  internal static class VersionComparer
  {
    private static readonly char[] Separators = { '.', '-', '_', ' ' };

    public static int CompareVersion(string version1, string version2)
    {
      var parts1 = (version1 ?? string.Empty).Split(Separators, StringSplitOptions.RemoveEmptyEntries);
      var parts2 = (version2 ?? string.Empty).Split(Separators, StringSplitOptions.RemoveEmptyEntries);
      for (var i = 0; i < Math.Min(parts1.Length, parts2.Length); i++)
      {
        var result = int.TryParse(parts1[i], out var number1) && int.TryParse(parts2[i], out var number2)
          ? number1.CompareTo(number2)
          : string.Compare(parts1[i], parts2[i], StringComparison.OrdinalIgnoreCase);
        if (result != 0)
        {
          return Math.Sign(result);
        }
      }

      return parts1.Length.CompareTo(parts2.Length);
    }
  }
}
