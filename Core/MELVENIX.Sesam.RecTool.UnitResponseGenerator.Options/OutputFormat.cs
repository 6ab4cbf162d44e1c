/*
 * Output formats that can be requested; the options default to both.
 */
namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Options;

public enum OutputFormat
{
    Sesam,
    Optimized
}
