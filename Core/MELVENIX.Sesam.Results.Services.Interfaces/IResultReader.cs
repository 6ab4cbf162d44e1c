/*
 * Reads asynchronously the results stored under one partition key.
 */
namespace MELVENIX.Sesam.Results.Services.Interfaces
{
  public interface IResultReader
  {
    System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<Result>> ReadResults(string partitionId);
  }
}
