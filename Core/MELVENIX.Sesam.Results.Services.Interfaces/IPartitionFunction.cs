/*
 * Maps a result to the partition key it belongs under.
 */
namespace MELVENIX.Sesam.Results.Services.Interfaces
{
  public interface IPartitionFunction
  {
    string GetPartition(Result result);
  }
}
