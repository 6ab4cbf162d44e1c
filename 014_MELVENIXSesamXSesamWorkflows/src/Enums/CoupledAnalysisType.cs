/*
 * Two-valued enum choosing between Sima and Bladed as coupled analysis type.
 */
namespace MELVENIX.SesamX.SesamWorkflows.Enums;

public enum CoupledAnalysisType
{
    Sima,
    Bladed
}
