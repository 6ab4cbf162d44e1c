/*
 * Two-valued enum: a result file is either calculated or given directly.
 */
namespace MELVENIX.SesamX.SesamWorkflows.Enums;

public enum ResultFileInputType
{
    Calculated,
    DirectInput
}
