namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// SCRATCH header of a SIN file.
/// </summary>
public interface IScratchHeader : IBaseHeader
{
}
