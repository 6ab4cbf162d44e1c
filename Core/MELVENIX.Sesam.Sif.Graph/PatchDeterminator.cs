/*
 * Create returns a new PatchDeterminator behind its IPatchDeterminator interface.
 */
namespace MELVENIX.Sesam.Sif.Graph;

public static class PatchDeterminatorFactory
{
  public static IPatchDeterminator Create()
  {
    return new PatchDeterminator();
  }
}

public class PatchDeterminator : IPatchDeterminator
{
}
