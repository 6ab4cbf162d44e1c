namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// IEND header that closes the header area of a SIN file: read, and written back.
/// </summary>
public interface IIendHeader : IBaseHeader, IHeaderData
{
}
