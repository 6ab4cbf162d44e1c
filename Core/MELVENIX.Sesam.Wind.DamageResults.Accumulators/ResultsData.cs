/*
 * Holds results as two dictionaries: result id to beam or joint name, and load case key to its
 * result list. AddResults merges another instance in with Dictionary.Add, so any key already
 * present throws.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.Results.Services.Interfaces;

namespace MELVENIX.Sesam.Wind.DamageResults.Accumulators;

public class ResultsData
{
    public (Dictionary<string, string> byBeamById, Dictionary<string, List<Result>> byLoadcase) Results = 
        (new Dictionary<string, string>(), new Dictionary<string, List<Result>>());

    public void AddResults(ResultsData resultData)
    {
        foreach (var results in resultData.Results.byBeamById)
        {
            Results.byBeamById.Add(results.Key, results.Value);
        }

        foreach (var results in resultData.Results.byLoadcase)
        {
            Results.byLoadcase.Add(results.Key, results.Value);
        }
    }
}
