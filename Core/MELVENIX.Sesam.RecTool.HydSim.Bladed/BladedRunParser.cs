/*
 * Locates the single Bladed run in a folder and pairs it with optional node positions from a .POS
 * file. Zero runs raise FileNotFoundException and more than one raises InvalidOperationException.
 * Without a .POS file the result is built with null position data and a null start time.
 */
extern alias calcresults;
using calcresults::Bentley.GH.CalcResults;
using Run = calcresults::Run;
using VectorOfRun = calcresults::VectorOfRun;
using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.RecTool.HydSim.Bladed;

public static class BladedRunParser
{
    public static ResultsFromRun Parse (string inputFolder, ILogger? logger = null)
    {
        VectorOfRun results = ResultsApi.GetRuns (inputFolder);
        if (results.Count == 0)
        {
            throw new FileNotFoundException ("No Bladed results were found in the input folder. Please verify that the folder is correct and that the .$TE file is present.");
        }

        if (results.Count > 1)
        {
            throw new InvalidOperationException ("Multiple Bladed runs detected in the Bladed input folder. Currently, only one run is supported.");
        }

        Run firstRun = results.First ();

        // Only the first .POS file returned by the directory listing is used.
        var posFile = Directory.GetFiles (inputFolder, "*.POS").FirstOrDefault ();
        if (posFile != null)
        {
            var parsedPosFile = PosParser.ParseFile (posFile);
            return new ResultsFromRun (firstRun, parsedPosFile.Data, parsedPosFile.StartTime, logger);
        }
        return new ResultsFromRun (firstRun, null, null, logger);
    }
}
