/*
 * Takes in results with or without an explicit partition and offers Flush. It can read results
 * back as an IResultReader.
 */
namespace MELVENIX.Sesam.Results.Services.Interfaces
{
  public interface IResultSetIngestor : IResultReader
  {
    System.Threading.Tasks.Task IngestResults(System.Collections.Generic.IEnumerable<Result> results);

    System.Threading.Tasks.Task IngestResults(System.Collections.Generic.IEnumerable<Result> results, string partition);

    System.Threading.Tasks.Task Flush();
  }
}
