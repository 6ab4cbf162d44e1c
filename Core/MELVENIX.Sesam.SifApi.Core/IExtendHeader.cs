namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// EXTEND header of a SIN file.
/// </summary>
public interface IExtendHeader : IBaseHeader
{
}
