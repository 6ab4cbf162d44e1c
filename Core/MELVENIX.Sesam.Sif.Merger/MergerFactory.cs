/*
 * Builds Merger instances. The short overload takes model data from the first file only, through
 * an Add model rule, and takes load, result and result-definition data from both files.
 */
using System.IO;
using MELVENIX.Sesam.SifApi.Merger;

namespace MELVENIX.Sesam.Sif.Merger;

public static class MergerFactory
{
    public static IMerger Create(string outputFolder, FileInfo file1, FileInfo file2, FileInfo infoM)
    {
        return new Merger(
            outputFolder,
            file1,
            MergerRulesFactory.Create(new ModelRule(Rule.Setting.Add)),
            file2,
            MergerRulesFactory.Create(),
            infoM
        );
    }

    public static IMerger Create(
        string outputFolder,
        FileInfo file1,
        IMergerRules rulesFile1,
        FileInfo file2,
        IMergerRules rulesFile2,
        FileInfo infoM
    )
    {
        return new Merger(outputFolder, file1, rulesFile1, file2, rulesFile2, infoM);
    }
}
