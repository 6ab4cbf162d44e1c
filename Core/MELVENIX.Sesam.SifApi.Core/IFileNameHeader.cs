namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// FILENAME header of a SIN file: read from the header area, and written back.
/// </summary>
public interface IFileNameHeader : IBaseHeader, IHeaderData
{
}
