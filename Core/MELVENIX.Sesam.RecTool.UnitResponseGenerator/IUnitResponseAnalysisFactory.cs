namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    /// <summary>
    /// Creates the workspace of one unit response analysis.
    /// </summary>
    public interface IUnitResponseAnalysisFactory
    {
        IUnitResponseAnalysis CreateAnalysisWorkspace(string femFilePath, string? inputFolder, string? executionFolder, string? outputFolder,
            bool excludeTanks, Host host, bool formatted = false, bool isSequential = true, bool removeLoads = false);
    }
}
