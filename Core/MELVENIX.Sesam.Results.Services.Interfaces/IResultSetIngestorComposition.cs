/*
 * Pairs result ingestion and Flush with two readers: one over member results and one over
 * result-set results.
 */
namespace MELVENIX.Sesam.Results.Services.Interfaces
{
  public interface IResultSetIngestorComposition
  {
    IResultReader MemberResultReader { get; }

    IResultReader ResultSetResultReader { get; }

    System.Threading.Tasks.Task IngestResults(System.Collections.Generic.IEnumerable<Result> results);

    System.Threading.Tasks.Task Flush();
  }
}
