/*
 * Structural analysis choice; DirectAnalysis is enabled through the IsDirectAnalysisEnabled
 * option.
 */
using PropertyTools.DataAnnotations;

namespace MELVENIX.SesamX.SesamWorkflows.Enums;

public enum StructuralAnalysisType
{
    ResponseReconstruction,

    [OptionEnableBy("IsDirectAnalysisEnabled")]
    DirectAnalysis
}
