using MELVENIX.Sesam.Sif.Storage.Fatigue;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.Storage.Fatigue;
using Xunit;

namespace Tests.Accumulation;

/// <summary>Fatigue results stored on SIF by 075's writer and read back by its reader.</summary>
public sealed class FatigueStorageTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance per test, so each test gets its own folder, and Dispose deletes
    /// it with its contents.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("fatiguestore").FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    private static List<IResultPointDamageResult> Damages(params (int Point, double Damage, double Cycles)[] values) =>
        [.. values.Select(v => ResultPointDamageResultFactory.Create(v.Point, v.Damage, v.Cycles))];

    [Fact]
    public void DamageOfTwoCheckPointsInTwoResultCasesReadsBackPerCaseAndPoint()
    {
        var file = Path.Combine(_folder, "fatigue.SIN");
        // The writer and stream are disposed before the reader opens the file, so everything
        // stored has reached the disk.
        using (var stream = File.Create(file))
        using (var writer = FatigueResultWriterFactory.Create(stream, 2, 2))
        {
            writer.StoreFatigueCheckPointProperties(1, 1, 3, 1, [(1, new Point(0, 0, 0)), (2, new Point(1, 0, 0))], [[1, 0, 0, 0, 1, 0, 0, 0, 1]], false, []);
            writer.StoreFatigueCheckPointResults(1, 1, 70, 1, 3600, Damages((1, 0.25, 1e6), (2, 0.5, 2e6)));
            // A named check point with two sectors, filled angle by angle as the workflow's storage node does, in two result cases.
            writer.DefineFatigueCheckPoint(2, "hot spot 2", [(0, 90), (90, 180)], [1, 1], 80, 2, 1, 3600);
            // The angles come in out of order (sector 1 before 0); the reads below return them
            // ordered by sector index.
            writer.AddCheckPointResults(1, 2, 1, 0, 135, Damages((1, 0.75, 3e6)));
            writer.AddCheckPointResults(1, 2, 0, 0, 45, Damages((1, 0.375, 4e6)));
            writer.FinalizeFatigueCheckPointResults(1, 2);
            writer.AddCheckPointResults(2, 2, 0, 0, 45, Damages((1, 0.125, 1e5)));
            writer.AddCheckPointResults(2, 2, 1, 0, 135, Damages((1, 0.0625, 2e5)));
            writer.FinalizeFatigueCheckPointResults(2, 2);
        }

        // The cast is needed because the assertions read members of the concrete reader.
        using var reader = (FatigueResultReader)FatigueResultReaderFactory.Create(file);
        Assert.Equal([(1, 1, 70, 0.25, 1e6), (2, 1, 70, 0.5, 2e6)],
            reader.ReadFatigueCheckPointResults(1, 1).Select(r => (r.ResultPointNumber, r.ResultCase, r.SesamEntityNumber, r.Damage, r.NumberOfCycles)));
        Assert.Equal([(0, 0.375), (1, 0.75)], reader.ReadFatigueCheckPointResults(2, 1).Select(r => (r.SectorIndex, r.Damage)));
        Assert.Equal([(0, 0.125), (1, 0.0625)], reader.ReadFatigueCheckPointResults(2, 2).Select(r => (r.SectorIndex, r.Damage)));
        // Check point 1 has results only in case 1; asking for case 2 gives an empty list, not an
        // exception.
        Assert.Empty(reader.ReadFatigueCheckPointResults(1, 2));
    }

    [Fact]
    public void CheckPointWithAnAngleLeftWithoutResultsIsNotWritten()
    {
        using var stream = new MemoryStream();
        using var writer = FatigueResultWriterFactory.Create(stream, 1, 1);
        // This is the overload without a name. Only angle 45 gets results, so sector 1's angle
        // stays empty.
        writer.DefineFatigueCheckPoint(2, [(0, 90), (90, 180)], [1, 1], 80, 2, 1, 3600);
        writer.AddCheckPointResults(1, 2, 0, 0, 45, Damages((1, 0.375, 4e6)));
        // Finalizing with an angle still empty throws.
        Assert.Throws<Exception>(() => writer.FinalizeFatigueCheckPointResults(1, 2));
    }
}
