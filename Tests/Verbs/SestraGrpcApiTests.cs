using OBBEBEX.Sestra.API;

namespace Tests.Verbs;

/// <summary>
/// 064's gRPC client of the solver engine, against the engine stand-in: it starts the engine on a free
/// port of this machine, streams its events and hands them to the listener in order.
/// </summary>
public class SestraGrpcApiTests
{
    /// <summary>
    /// One object records both listener roles, so the second RunSestra argument can be the same
    /// instance and every call lands in one ordered list.
    /// </summary>
    private sealed class RecordingListener : ISestraSummaryResultListenerN, ISestraInfoN
    {
        public List<string> Events { get; } = [];
        public List<(string Card, int[] Key, double[] Values)> Cards { get; } = [];
        public void Start() => Events.Add("start");
        public void Stop() => Events.Add("stop");
        public void StoreResult(SummaryResultTypeN type, int id, double[] results) => Events.Add($"result {type}");
        /// <summary>
        /// Card names are trimmed so that a name padded to a fixed width still compares equal to
        /// "GNODE" or "RVNODDIS".
        /// </summary>
        public void StoreSifCard(string card_name, IReadOnlyList<int> sifRef, IReadOnlyList<double> dataValues) =>
            Cards.Add((card_name.Trim(), sifRef.ToArray(), dataValues.ToArray()));
        public void StoreResultCaseData(int internal_result_case_number, int unit, int local_load_case_number,
            int global_load_case_number, int external_result_case_number, string load_case_name) =>
            Events.Add($"case {internal_result_case_number} {load_case_name}");
        public void SetProgramVersion(string version) => Events.Add($"version {version}");
        /// <summary>
        /// Only the file names are kept, because the folder is a new temporary directory on every
        /// run.
        /// </summary>
        public void SetInputInterfaceFiles(string T_file, string L_file) => Events.Add($"files {Path.GetFileName(T_file)} {Path.GetFileName(L_file)}");
        public void SetAdditionalLoadsInterfaceFile(int id, string L_file) { }
        public void StoreMessage(int type, string message) { }
        public void FlushMessage(int type) { }
        public void ReportProgress(double a) => Events.Add($"progress {a}");
        public void SetStatus(string a) { }
    }

    /// <summary>The solver engine stand-in built beside the tests (stubs/SestraGrpcEngine).</summary>
    internal static string EnginePath()
    {
        var testBin = new DirectoryInfo(AppContext.BaseDirectory);
        // Four levels above the test output folder is the folder that holds "stubs". The last two
        // test folder names are reused, so the engine is taken from the same configuration and
        // framework build as the tests.
        return Path.Combine(testBin.Parent!.Parent!.Parent!.Parent!.FullName, "stubs", "SestraGrpcEngine", "bin", testBin.Parent.Name, testBin.Name, "sestra");
    }

    [Fact]
    public void ARunStreamsTheModelCardsAndOneDisplacementCardPerNodeAndLoadCase()
    {
        var folder = Directory.CreateTempSubdirectory("sestra-grpc-").FullName;
        var fem = Path.Combine(folder, "T1.FEM");
        File.WriteAllLines(fem, [
            "GNODE     1.00000000E+00  1.00000000E+00  6.00000000E+00  1.23456000E+05",
            "GNODE     2.00000000E+00  2.00000000E+00  6.00000000E+00  1.23456000E+05",
            "GCOORD    1.00000000E+00  0.00000000E+00  0.00000000E+00  0.00000000E+00",
            "GCOORD    2.00000000E+00  1.00000000E+00  0.00000000E+00  0.00000000E+00"]);
        var load = Path.Combine(folder, "L1.FEM");
        File.WriteAllLines(load, [
            "BNDISPL   1.00000000E+00  1.00000000E+00  0.00000000E+00  2.00000000E+00",
            "          6.00000000E+00  1.00000000E-03  0.00000000E+00  0.00000000E+00",
            "          0.00000000E+00  0.00000000E+00  0.00000000E+00",
            "BNDISPL   2.00000000E+00  1.00000000E+00  0.00000000E+00  1.00000000E+00",
            "          6.00000000E+00  0.00000000E+00  2.00000000E-03  0.00000000E+00",
            "          0.00000000E+00  0.00000000E+00  0.00000000E+00"]);
        var listener = new RecordingListener();

        using var api = new SestraGrpcAPI(EnginePath(), processWorkingDirectory: folder);
        api.RunSestra(Path.Combine(folder, "input.inp"), fem, load, listener, listener);

        // Each load case gets a case event followed by a progress report. With two load cases,
        // progress goes 0.5 and then 1, between "start" and "stop".
        Assert.Equal(["start", "version stand-in", "files T1.FEM L1.FEM", "case 1 LC1", "progress 0.5", "case 2 LC2", "progress 1", "stop"], listener.Events);
        // The input cards come back first and in file order: the structure file, then the load
        // file.
        Assert.Equal(["GNODE", "GNODE", "GCOORD", "GCOORD", "BNDISPL", "BNDISPL"], listener.Cards.Take(6).Select(c => c.Card));
        var displacements = listener.Cards.Where(c => c.Card == "RVNODDIS").ToList();
        // There is one RVNODDIS record per node and load case, and the keys arrive in this order.
        Assert.Equal([[1, 1], [1, 2], [2, 1], [2, 2]], displacements.Select(c => c.Key));
        // The prescribed values start at index 5 of a record. The first BNDISPL card's first
        // component (1e-3) shows here.
        Assert.Equal(1e-3, displacements[1].Values[5]);
        // The second BNDISPL card's second component (2e-3) sits at index 6.
        Assert.Equal(2e-3, displacements[2].Values[6]);
        // The first and last records carry no prescribed motion: every value from index 5 on is
        // zero.
        Assert.All(displacements.Where((_, i) => i is 0 or 3), c => Assert.All(c.Values.Skip(5), v => Assert.Equal(0, v)));
    }
}
