using MELVENIX.Sesam.Sif.Merger;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.IO;
using MELVENIX.Sesam.SifApi.Merger;
using Xunit;

namespace Tests.Accumulation;

/// <summary>Merging two SIN files through 016's merger.</summary>
public sealed class SifMergeTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("sifmerge").FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    // One node model with one load case and its result case; the load and the displacement carry the given value.
    private FileInfo WriteRun(string name, double value)
    {
        var path = Path.Combine(_folder, name);
        using (var writer = SesamDataFactory.CreateWriter(path))
        {
            writer.CreateTab("GNODE", [1], 1);
            writer.CreateTab("GCOORD", [1], 1);
            writer.CreateTab("BNLOAD", [1, 1], 1);
            writer.CreateTab("RDRESREF", [1], 1);
            writer.CreateTab("RVNODDIS", [1, 1], 1);
            writer.Write("GNODE", [5, 1, 1, 6, 123456]);
            writer.Write("GCOORD", [5, 1, 0, 0, 0]);
            writer.Write("BNLOAD", [13, 1, 0, 0, 0, 1, 6, value, 0, 0, 0, 0, 0]);
            writer.Write("RDRESREF", [7, 1, 1, 1, 1, 1, 0]);
            writer.Write("RVNODDIS", [11, 1, 1, 0, 0, value, 0, 0, 0, 0, 0]);
        }
        return new FileInfo(path);
    }

    private static List<ISifData> Read(ISifDataReader reader, string name)
    {
        reader.SetFirstTimeReadAll(name);
        return reader.ReadAll(name);
    }

    [Fact]
    public void TwoRunsMergeIntoOneFileWithLoadsAndResultsRenumbered()
    {
        var merged = new FileInfo(Path.Combine(_folder, "merged.SIN"));
        using (var merger = (Merger)MergerFactory.Create(_folder, WriteRun("a.SIN", 10), WriteRun("b.SIN", 20), merged))
        {
            Assert.Equal(new KeyValuePair<int, int>(0, 0), merger.GetDiagnostic);
            Assert.Equal(0, merger.Merge());
        }

        using var reader = SesamDataFactory.CreateReader(_folder, merged.FullName);
        Assert.Equal(0, reader.CreateModel());
        // The model comes once, from the first file.
        Assert.Single(Read(reader, "GNODE"));
        Assert.Equal([(1, 10.0), (2, 20.0)], Read(reader, "BNLOAD").Select(c => ((int)c.Data[1], c.Data[7])));
        Assert.Equal([(1, 1), (2, 2)], Read(reader, "RDRESREF").Select(c => ((int)c.Data[1], (int)c.Data[2])));
        Assert.Equal([(1, 10.0), (2, 20.0)], Read(reader, "RVNODDIS").Select(c => ((int)c.Data[1], c.Data[5])));
    }

    [Fact]
    public void RulesTakeModelDataOnlyWhereTheRuleAddsItAndLeaveUnknownTypesOut()
    {
        var defaults = MergerRulesFactory.Create();
        var addModel = MergerRulesFactory.Create(new ModelRule(Rule.Setting.Add));
        Assert.False(defaults.ToHandle("GNODE"));
        Assert.True(addModel.ToHandle("GNODE"));
        // Loads are model data but follow the load rule, results the result rule.
        Assert.Equal(Rule.Setting.Override, defaults.Action("BNLOAD").Applied);
        Assert.Equal(Rule.Setting.Override, defaults.Action("RVNODDIS").Applied);
        Assert.False(defaults.ToHandle("NOSUCHDT"));
        // A setting that has no name is no rule.
        Assert.Equal(Rule.Setting.NoRule, new Rule((Rule.Setting)7).Applied);
    }

    [Fact]
    public void ModelRecordTypesMergeAfterTheHeaderAndBeforeTheEnd()
    {
        // GSEPSPEC, a model record of layered shells, takes a place of its own like every other one.
        var place = CoreDefinitions.GetSifDataTypeMergeOrder("GSEPSPEC");
        Assert.InRange(place, CoreDefinitions.GetSifDataTypeMergeOrder("DATE") + 1, CoreDefinitions.GetSifDataTypeMergeOrder("IEND") - 1);
    }

    [Fact]
    public void MissingInputFileIsReportedOnItsSide()
    {
        var merger = MergerFactory.Create(_folder, WriteRun("a.SIN", 10), new FileInfo(Path.Combine(_folder, "none.SIN")), new FileInfo(Path.Combine(_folder, "merged.SIN")));
        Assert.Equal(new KeyValuePair<int, int>(0, -1), merger.GetDiagnostic);
        merger.Close();
    }
}
