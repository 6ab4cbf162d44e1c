/*
 * Two-valued enum selecting between ULS and FLS analysis.
 */
namespace MELVENIX.SesamX.SesamWorkflows.Enums;

public enum AnalysisType
{
    ULS,
    FLS
}
