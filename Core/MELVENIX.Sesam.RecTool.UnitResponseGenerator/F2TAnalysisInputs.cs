/*
 * Lists the four WAMIT_5S input file names, one for each of the extensions .5pd, .5pr, .GDF and
 * .pnl.
 */
namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    public static class F2TAnalysisInputs
    {
        private const string INPUT_FILE_NAME = "WAMIT_5S";
        public static string[] WasimF2Tinputs { get; } = new string[] { INPUT_FILE_NAME + ".5pd", INPUT_FILE_NAME + ".5pr",
            INPUT_FILE_NAME + ".GDF", INPUT_FILE_NAME + ".pnl"};
    }
}
