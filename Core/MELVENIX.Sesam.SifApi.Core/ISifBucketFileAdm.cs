namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Bucket file administrator of one data type whose cards are of type T.
/// </summary>
public interface ISifBucketFileAdm<T> where T : ISifTextData
{
}
