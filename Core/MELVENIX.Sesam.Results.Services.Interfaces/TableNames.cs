/*
 * Table names for fatigue and ULS results, with one table for result sets and one for entities in
 * each case.
 */
namespace MELVENIX.Sesam.Results.Services.Interfaces
{
  public class TableNames
  {
    public const string FatigueResultsTableForResultSets = "FLSResultSets";

    public const string FatigueResultsTableForEntities = "FLSMembers";

    public const string UlsResultsTableForResultSets = "ULSResultSets";

    public const string UlsResultsTableForEntities = "ULSMembers";
  }
}
