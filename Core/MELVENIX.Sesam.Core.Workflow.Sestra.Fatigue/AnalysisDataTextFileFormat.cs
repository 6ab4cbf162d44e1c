/*
 * Names the text file formats for analysis data, including none.
 */
namespace MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;

public enum AnalysisDataTextFileFormat
{
    None,
    Csv,
    Dat
}
