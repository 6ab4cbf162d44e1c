using MELVENIX.SesamX.SesamWorkflows.Enums;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.ExecutionModel
{
    /// <summary>
    /// Configuration of the selected fatigue check type and its journal and model files.
    /// </summary>
    public record FlsCheckConfiguration(
        FatigueCheckType CheckType,
        string ScreeningJnlFile,
        string ScreeningModelFile,
        string HotspotJnlFile,
        string HotspotModelFile)
    {
    }
}
