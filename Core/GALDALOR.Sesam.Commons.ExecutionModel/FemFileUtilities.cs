#region Using


#endregion

namespace GALDALOR.Sesam.Commons.ExecutionModel;

    /// <summary>
    /// This collection of utilities are Sesam specific.
    /// </summary>
    public static class FemFileUtilities
    {
    /// <summary>
    /// Returns the number found in a Sesam file name; the base returns zero.
    /// </summary>
    public static int FindSesamFileNumber(string femFileName)
    {
      return 0;
    }

    /// <summary>
    /// Returns the Sesam file name for the given file; callers must allow for null.
    /// </summary>
    public static string GetSesamFemFileName(string femFileName)
    {
      return null;
    }
  }
