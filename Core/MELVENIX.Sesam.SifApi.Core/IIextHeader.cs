namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// IEXT header of a SIN file.
/// </summary>
public interface IIextHeader : IBaseHeader
{
}
