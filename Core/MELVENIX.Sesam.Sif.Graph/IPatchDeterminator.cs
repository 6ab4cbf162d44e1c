namespace MELVENIX.Sesam.Sif.Graph;

/// <summary>
/// What PatchDeterminatorFactory hands out; PatchDeterminator declares no members of its own.
/// </summary>
public interface IPatchDeterminator
{
}
