/*
 * Two-valued enum: the Wadam template comes from a file or a hydro model.
 */
namespace MELVENIX.SesamX.SesamWorkflows.Enums;
public enum WadamTemplateType
{
    FromFile,
    FromHydroModel
}
