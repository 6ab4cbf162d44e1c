using MELVENIX.Sesam.RecTool.UnitResponseDatabase;
using MELVENIX.Sesam.RecTool.UnitResponseGenerator;
using MELVENIX.Sesam.SifApi.IO;
using Tests.Host;

namespace Tests.RecTool;

/// <summary>A unit-response SIN database turned into the memory-mapped .bin format by `score precompute convert` and read
/// back.</summary>
public sealed class UnitResponseDatabaseTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("rectool-db").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    // Displacement of node n (1, 2) in result case c (1, 2): six distinct values.
    private static double[] Displacement(int c, int n) => Enumerable.Range(1, 6).Select(d => c * 100 + n * 10 + d + 0.5).ToArray();

    private string WriteDatabase()
    {
        var sin = Path.Combine(folder, "L1.SIN");
        using var writer = SesamDataFactory.CreateWriter(sin);
        writer.CreateTab("GNODE", [2], 2);
        writer.CreateTab("GELMNT1", [1], 1);
        writer.CreateTab("RDRESREF", [2], 2);
        writer.CreateTab("RVNODDIS", [2, 2], 4);
        writer.CreateTab("RSUMLOAD", [2], 2);
        writer.Write("GNODE", [5, 1, 1, 6, 123456]);
        writer.Write("GNODE", [5, 2, 2, 6, 123456]);
        writer.Write("GELMNT1", [7, 1, 1, 15, 0, 1, 2]);
        for (int c = 1; c <= 2; c++)
        {
            // NFIELD, IRES, IRNO, IERES (external id), ICALTY, ICOMPL (real), NUMTYP
            writer.Write("RDRESREF", [7, c, c, 10 + c, 1, 0, 0]);
            // NFIELD, IRES, the set, then the six load sums
            writer.Write("RSUMLOAD", [9, c, 0, .. Enumerable.Range(1, 6).Select(d => -c * 1000.0 - d)]);
            for (int n = 1; n <= 2; n++)
            {
                // NFIELD, IRES, INOD, the reference, ITRANS, then the six displacements
                writer.Write("RVNODDIS", [11, c, n, 0, 0, .. Displacement(c, n)]);
            }
        }
        return sin;
    }

    [Fact]
    public void SinDatabaseConvertedToBinaryReadsBackTheSameDisplacementsAndLoadSums()
    {
        var sin = WriteDatabase();
        var output = Directory.CreateDirectory(Path.Combine(folder, "out")).FullName;

        var (exitCode, _) = AppRunner.Run("score", "score.dll", folder, new Dictionary<string, string>(), "precompute", "convert", "-i", sin, "-o", output);

        Assert.Equal(0, exitCode);
        var bin = Path.Combine(output, "L1.bin");

        using var fromSin = new DataSourceSIN(sin);
        using var fromBin = new DataSourceMMF(bin);
        Assert.Equal((2, 1, 2), (fromBin.NumberOfNodes, fromBin.NumberOfElements, fromBin.NumberOfResultCases));
        Assert.Equal(fromSin.NodalDataBlockSize, fromBin.NodalDataBlockSize);
        for (int c = 1; c <= 2; c++)
        {
            for (int n = 1; n <= 2; n++)
            {
                double[] a = new double[6], b = new double[6];
                Assert.True(fromSin.TryGetNodalDisplacement(c, n, a));
                Assert.True(fromBin.TryGetNodalDisplacement(c, n, b));
                Assert.Equal(Displacement(c, n), a);
                Assert.Equal(a, b);
            }
            double[] sumSin = new double[6], sumBin = new double[6];
            Assert.True(fromSin.TryGetLoadSum(c, sumSin));
            Assert.True(fromBin.TryGetLoadSum(c, sumBin));
            Assert.Equal(-c * 1000.0 - 1, sumBin[0]);
            Assert.Equal(sumSin, sumBin);
        }
        // As the reconstruction reads them: the nodal unit responses of a node, case after case (SIN read on
        // demand, .bin cached in memory).
        foreach (var database in new[] { sin, bin })
        {
            using var databases = new UnitResponseDatabases(false);
            databases.SetUnitNodalResponse(database);
            Assert.Equal(2, databases.NumberOfNodes);
            var unitResponses = databases.GetUnitNodalResponse();
            var block = new double[unitResponses.NodalDataBlockSize];
            unitResponses.FillUnitDisplacementsForNodeIndex(1, block);
            Assert.Equal(Displacement(1, 2).Concat(Displacement(2, 2)), block);
        }
        Assert.Equal(fromSin.GetAllResultCaseMetadata().Select(m => m.ResultCaseIdExternal), fromBin.GetAllResultCaseMetadata().Select(m => m.ResultCaseIdExternal));
    }

    [Fact]
    public async Task ConvertExpandsAWildcardAndRefusesAMissingFile()
    {
        File.Copy(WriteDatabase(), Path.Combine(folder, "L2.SIN"));
        var output = Path.Combine(folder, "out"); // created by the converter
        var converter = new PrecomputeDatabaseConverter(new CommandBuilder());

        await converter.Convert(Path.Combine(folder, "L*.SIN"), output, "MMF");

        Assert.Equal(["L1.bin", "L2.bin"], Directory.GetFiles(output).Select(Path.GetFileName).Order());
        await Assert.ThrowsAsync<FileNotFoundException>(() => converter.Convert(Path.Combine(folder, "L3.SIN"), output, "MMF"));
        await converter.Convert("*.NONE", Path.Combine(folder, "none"), "MMF"); // no directory part: the working folder
        Assert.False(Directory.Exists(Path.Combine(folder, "none")));
    }
}
