using System.Threading.Tasks;
using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Options;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    /// <summary>
    /// Computes the unit responses (static and unit wave, unit motions, unit nodal and line loads) with Wadam and Sestra.
    /// </summary>
    public interface IUnitResponseGenerator
    {
        Task GenerateUnitResponses(string femFilePath, string inputFolder, string executionFolder, string outputFolder,
            bool excludeTanks, int[] externalNodeNumbers, int[] crossSectionTypes, Host host, string? simaForcePath,
            string? bladedPosPath, bool isSequential, bool formatted, int maxDegreeOfParallelism, RunOptions runOptions,
            bool removeLoads, OutputFormat[] outputFormats);
    }
}
