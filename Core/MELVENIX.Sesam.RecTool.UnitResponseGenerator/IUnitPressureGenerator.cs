using System.Threading.Tasks;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    /// <summary>
    /// Computes the unit dynamic pressures of a Wadam analysis.
    /// </summary>
    public interface IUnitPressureGenerator
    {
        Task GenerateUnitPressure(string? wadamFilePath, string? inputFolder, string? executionFolder, string? outputFolder, Host host);
    }
}
