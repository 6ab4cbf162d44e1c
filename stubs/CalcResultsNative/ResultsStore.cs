// Stand-in for the native results library that 055's SWIG wrapper (ResultsApi, Run, Group, Variable...)
// calls through GHSwigDllWrapperPINVOKE. The real library reads a simulator's own result files; this one
// is written from 055's and 080's calls only and keeps runs, groups, variables and their series in memory,
// read from and written to one plain JSON file per folder, of its own layout:
//
//   <folder>/calcresults.json
//   { "runs": [ { "name": "run1",
//                 "calculationType": 10,          gh.CalcResults.CalculationType value (default -1, Unknown)
//                 "completionState": 1,           gh.CalcResults.CompletionState value (default 1)
//                 "timestamp": "", "executionDurationSeconds": 0,
//                 "calculationShortName": "", "calculationDescriptiveName": "",
//                 "terminationFileContent": "", "messageFileContent": "", "verificationFileContent": "",
//                 "groups": [ { "name": "Motions", "number": 1, "config": "",
//                               "dataType": 0,    gh.CalcResults.VariableDataType: 0 Float32, 1 Float64, 2 Int32
//                               "dataFormat": 0,  gh.CalcResults.VariableDataFormat
//                               "axes": [ { "name": "Time", "siUnit": "s", "start": 0, "step": 0.1 },    an interval axis
//                                         { "name": "Position", "siUnit": "m", "values": [0, 10] },     a labelled axis
//                                         { "name": "Node", "labels": ["A", "B"] } ],                   a string axis
//                               "variables": [ { "name": "x", "siUnit": "m", "quantityCode": "L",
//                                                "data": [[1, 2, 3], [4, 5, 6]] } ] } ] } ] }
//
// The first axis is the primary (time) axis, a second one makes the group two-dimensional. A variable's
// data holds one row of primary-axis values per value of the secondary axis (one row in a 1-D group).
// An interval axis has as many values as the longest row. Each native object is a managed object behind
// a GCHandle; every pointer handed out is a fresh handle, freed by the wrapper that owns it on Dispose
// (the lists a run or group hands out without ownership keep theirs).
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace CalcResultsNative;

public sealed class ResultsFile
{
    public const string FileName = "calcresults.json";

    private static readonly JsonSerializerOptions options = new() { PropertyNamingPolicy = JsonNamingPolicy.CamelCase, WriteIndented = true };

    public List<ResultsRun> Runs { get; set; } = new();

    public static ResultsFile Read(string path)
    {
        var file = JsonSerializer.Deserialize<ResultsFile>(File.ReadAllText(path), options) ?? new ResultsFile();
        foreach (var run in file.Runs)
            run.Attach(path);
        return file;
    }

    public void Write(string path) => File.WriteAllText(path, JsonSerializer.Serialize(this, options));
}

public sealed class ResultsRun
{
    public string Name { get; set; } = "";
    public int CalculationType { get; set; } = -1;
    public int CompletionState { get; set; } = 1;
    public string Timestamp { get; set; } = "";
    public double ExecutionDurationSeconds { get; set; }
    public string CalculationShortName { get; set; } = "";
    public string CalculationDescriptiveName { get; set; } = "";
    public string TerminationFileContent { get; set; } = "";
    public string MessageFileContent { get; set; } = "";
    public string VerificationFileContent { get; set; } = "";
    public List<ResultsGroup> Groups { get; set; } = new();

    [JsonIgnore] public string FilePath { get; private set; } = "";
    [JsonIgnore] public string Directory => Path.GetDirectoryName(FilePath) ?? "";

    internal void Attach(string filePath)
    {
        FilePath = filePath;
        for (int i = 0; i < Groups.Count; i++)
        {
            if (Groups[i].Number == 0) Groups[i].Number = (uint)(i + 1);
            Groups[i].Attach(this);
        }
    }

    // Kinds read off the names of gh.CalcResults.CalculationType: the simulations 10..15, the analyses of results.
    public bool IsTurbineSimulation => CalculationType is >= 10 and <= 15;
    public bool IsPostProcessingCalculation => CalculationType is >= 16 and <= 31 or 35;
    public bool IsSupportingCalculation => IsCalculationTypeSupported && !IsTurbineSimulation && !IsPostProcessingCalculation;
    public bool IsCalculationTypeSupported => CalculationType >= 0;

    public IEnumerable<ResultsVariable> Variables(int dimensions = 0) =>
        Groups.Where(g => dimensions == 0 || g.Dimensions == dimensions).SelectMany(g => g.Variables);
}

public sealed class ResultsGroup
{
    public string Name { get; set; } = "";
    public uint Number { get; set; }
    public string Config { get; set; } = "";
    public int DataType { get; set; }
    public int DataFormat { get; set; }
    public List<ResultsAxis> Axes { get; set; } = new();
    public List<ResultsVariable> Variables { get; set; } = new();

    [JsonIgnore] public ResultsRun Run { get; private set; }
    [JsonIgnore] public int Dimensions => Math.Max(1, Axes.Count);
    [JsonIgnore] public uint DataPointCount => Variables.Select(v => v.PointCount).DefaultIfEmpty(0u).Max();
    [JsonIgnore] public ResultsAxis Primary => Axes.FirstOrDefault();

    internal void Attach(ResultsRun run)
    {
        Run = run;
        foreach (var variable in Variables)
            variable.Group = this;
        foreach (var axis in Axes)
            axis.Owner = this;
        if (Axes.Count > 1)
            Axes[1].IntervalCount = () => Variables.Select(v => v.Data.Count).DefaultIfEmpty(0).Max();
    }

    public ResultsVariable Find(string name, bool ignoreCase) =>
        Variables.FirstOrDefault(v => string.Equals(v.Name, name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
}

public sealed class ResultsAxis
{
    public string Name { get; set; } = "";
    public string SiUnit { get; set; } = "";
    public double? Start { get; set; }
    public double? Step { get; set; }
    public List<double> Values { get; set; }
    public List<string> Labels { get; set; }

    [JsonIgnore] internal ResultsGroup Owner { get; set; }
    [JsonIgnore] internal Func<int> IntervalCount { get; set; }

    /// <summary>0 interval, 1 labelled value, 2 labelled string (gh.CalcResults.AxisTypeId order).</summary>
    [JsonIgnore] public int AxisType => Labels != null ? 2 : Values != null ? 1 : 0;

    [JsonIgnore] public bool HasNumericValues => Labels == null;

    [JsonIgnore]
    public int Count => Labels?.Count ?? Values?.Count ?? IntervalCount?.Invoke() ?? (int)(Owner?.DataPointCount ?? 0);

    public List<double> Numbers() =>
        Values ?? (Labels != null ? new List<double>() : Enumerable.Range(0, Count).Select(i => (Start ?? 0) + i * (Step ?? 1)).ToList());

    public List<string> Strings() =>
        Labels ?? Numbers().Select(v => v.ToString(CultureInfo.InvariantCulture)).ToList();
}

public sealed class ResultsVariable
{
    public string Name { get; set; } = "";
    public string SiUnit { get; set; } = "";
    public string QuantityCode { get; set; } = "";
    public List<List<double>> Data { get; set; } = new();

    [JsonIgnore] public ResultsGroup Group { get; internal set; }
    [JsonIgnore] public bool HasCachedData { get; set; } = true;
    [JsonIgnore] public uint PointCount => (uint)Data.Select(r => r.Count).DefaultIfEmpty(0).Max();
    public List<double> Row(int secondary = 0) => secondary < Data.Count ? Data[secondary] : new List<double>();
}

/// <summary>The read path of ResultsApi: finds the folders' files, applies the search settings and caches runs.</summary>
public static class ResultsSearch
{
    public static bool BufferedReadEnabled = true;
    public static int DataTypeForReading;          // gh.CalcResults.DataTypeSpecifier: 0 as stored, 1 Float32, 2 Float64
    public static bool RunCachingEnabled = true;
    public static int CalculationTypeFilter = -5;  // AllCalculationTypes
    public static bool IncludeUnsupportedCalculations = true;
    public static int CompletionStateFilter = -3;  // AllCompletionStates
    public static int RunNameCaseSensitivity;      // 0 IgnoreCase, 1 MatchCase
    public static bool ReturnFirstVariableMatch = true;
    public static bool RetryUsingAlternativeName;  // retry a variable name that is not found ignoring case

    private static readonly Dictionary<string, ResultsFile> cache = new();

    public static void ClearRuns()
    {
        lock (cache) cache.Clear();
    }

    public static ResultsFile Load(string path)
    {
        path = Path.GetFullPath(path);
        lock (cache)
        {
            if (RunCachingEnabled && cache.TryGetValue(path, out var cached)) return cached;
            var file = ResultsFile.Read(path);
            if (RunCachingEnabled) cache[path] = file;
            return file;
        }
    }

    /// <summary>searchScope 0 searches the folders below too, 1 the root folder only.</summary>
    public static List<ResultsRun> Runs(string rootDirectory, int searchScope, Func<string, bool> nameMatches = null)
    {
        if (!System.IO.Directory.Exists(rootDirectory))
            throw new DirectoryNotFoundException($"The directory '{rootDirectory}' does not exist.");
        var files = System.IO.Directory.GetFiles(rootDirectory, ResultsFile.FileName, searchScope == 1 ? SearchOption.TopDirectoryOnly : SearchOption.AllDirectories);
        return files.OrderBy(f => f, StringComparer.Ordinal).SelectMany(f => Load(f).Runs)
            .Where(r => (nameMatches == null || nameMatches(r.Name)) && Passes(r)).ToList();
    }

    public static Func<string, bool> NameEquals(string runName) =>
        name => string.Equals(name, runName, RunNameCaseSensitivity == 1 ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);

    public static Func<string, bool> NameMatches(string pattern)
    {
        var regex = new Regex(pattern, RunNameCaseSensitivity == 1 ? RegexOptions.None : RegexOptions.IgnoreCase);
        return name => regex.IsMatch(name);
    }

    private static bool Passes(ResultsRun run)
    {
        if (!IncludeUnsupportedCalculations && !run.IsCalculationTypeSupported) return false;
        bool type = CalculationTypeFilter switch
        {
            -5 => true,
            -4 => run.IsTurbineSimulation,
            -3 => run.IsSupportingCalculation,
            -2 => run.IsPostProcessingCalculation,
            _ => run.CalculationType == CalculationTypeFilter
        };
        bool state = CompletionStateFilter switch
        {
            -3 => true,
            -2 => run.CompletionState is >= 2 and <= 4,
            _ => run.CompletionState == CompletionStateFilter
        };
        return type && state;
    }

    /// <summary>The data type a variable is read as: its group's, unless DataTypeForReading asks for Float32 or Float64.</summary>
    public static int ReadType(ResultsVariable variable) =>
        DataTypeForReading == 1 ? 0 : DataTypeForReading == 2 ? 1 : variable.Group?.DataType ?? 0;
}

/// <summary>A group being written: ResultsApi.WriteOutput adds it to run Name in Path/calcresults.json as group DataSource.</summary>
public sealed class ResultsOutputGroup
{
    public string Path = "", Name = "", DataSource = "", Config = "";
    public int DataType, DataFormat;
    public bool TEFileCreationEnabled = true, HeaderFileStatsEnabled = true;
    public ResultsAxis Axis;
    public List<ResultsVariable> Variables = new();

    public string DataFilePath => System.IO.Path.Combine(Path, ResultsFile.FileName);
    public uint DataPointCount => Variables.Select(v => v.PointCount).DefaultIfEmpty(0u).Max();

    public ResultsVariable Variable(string name) =>
        Variables.FirstOrDefault(v => v.Name == name) ?? throw new ArgumentException($"The output group '{Name}' has no variable '{name}'.");

    public bool Write(bool overwrite)
    {
        System.IO.Directory.CreateDirectory(Path);
        var file = File.Exists(DataFilePath) ? ResultsFile.Read(DataFilePath) : new ResultsFile();
        var run = file.Runs.FirstOrDefault(r => r.Name == Name);
        if (run == null) file.Runs.Add(run = new ResultsRun { Name = Name, Timestamp = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture) });
        string groupName = string.IsNullOrEmpty(DataSource) ? Name : DataSource;
        int existing = run.Groups.FindIndex(g => g.Name == groupName);
        if (existing >= 0 && !overwrite) return false;
        var axis = new ResultsAxis { Name = Axis.Name, SiUnit = Axis.SiUnit, Start = Axis.Start, Step = Axis.Step, Values = Axis.Values, Labels = Axis.Labels };
        var group = new ResultsGroup { Name = groupName, Config = Config, DataType = DataType, DataFormat = DataFormat, Axes = { axis }, Variables = Variables };
        if (existing >= 0) { group.Number = run.Groups[existing].Number; run.Groups[existing] = group; }
        else { group.Number = (uint)run.Groups.Count + 1; run.Groups.Add(group); }
        file.Write(DataFilePath);
        ResultsSearch.ClearRuns();
        return true;
    }
}

/// <summary>Native pointers: a GCHandle to the managed object.</summary>
public static class NativeHandle
{
    public static IntPtr New(object target) => target == null ? IntPtr.Zero : GCHandle.ToIntPtr(GCHandle.Alloc(target));

    public static T Of<T>(IntPtr handle) where T : class => handle == IntPtr.Zero ? null : GCHandle.FromIntPtr(handle).Target as T;

    public static T Of<T>(HandleRef handle) where T : class => Of<T>(handle.Handle);

    public static void Delete(HandleRef handle)
    {
        if (handle.Handle != IntPtr.Zero) GCHandle.FromIntPtr(handle.Handle).Free();
    }
}
