/*
 * Holds a concept's template directory, a DLC target directory and the DlcJnlFile path. Template
 * file names resolve against the base directory.
 */
namespace MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;

internal readonly record struct DlcDirectoryContext(
    string ConceptBaseDir,
    string DlcTargetDir,
    string DlcJnlFile)
{
    public string GetTemplateFilePath(string inputFileName)
    {
        return Path.Combine(ConceptBaseDir, inputFileName);
    }
}
