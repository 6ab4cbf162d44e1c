/*
 * Groups results under one ResultSetId. It keeps the given sequence as it is and does not check
 * each result's own ResultSetId.
 */
namespace MELVENIX.Sesam.Results.Services.Interfaces
{
  public class ResultSet
  {
    public ResultSet(System.Guid resultSetId, System.Collections.Generic.IEnumerable<Result> results)
    {
      ResultSetId = resultSetId;
      Results = results;
    }

    public System.Guid ResultSetId { get; }

    public System.Collections.Generic.IEnumerable<Result> Results { get; }
  }
}
