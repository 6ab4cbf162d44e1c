// Stand-in for the SWIG P/Invoke class of 055's results-library wrapper: the entry points 055's classes
// (and the vectors and 2-D variables written for 080) call, done in managed code over ResultsStore.cs
// instead of a native DLL. Pointers are GCHandles (NativeHandle); a failure is handed back the SWIG way,
// as a pending exception that the wrapper rethrows after the call. WrapVariableDeleteOnDispose, which
// builds 055's typed Variable wrappers, sits beside 055 (CalcResults/Variable2D.cs).
using System.Runtime.InteropServices;
using CalcResultsNative;
using static CalcResultsNative.NativeHandle;

public static class GHSwigDllWrapperPINVOKE
{
  public static class SWIGPendingException
  {
    [ThreadStatic] private static Exception pending;
    public static bool Pending => pending != null;
    /// <summary>
    /// A second exception set while one is pending is dropped here and the first is kept; SWIG's
    /// generated Set throws an ApplicationException wrapping the earlier one instead.
    /// </summary>
    public static void Set(Exception e) => pending ??= e;
    public static Exception Retrieve() { var e = pending; pending = null; return e; }
  }

  private static T Guard<T>(Func<T> call)
  {
    try { return call(); }
    catch (Exception e) { SWIGPendingException.Set(e); return default; }
  }

  private static void Guard(Action call) => Guard(() => { call(); return 0; });

  private static ResultsRun R(HandleRef h) => Of<ResultsRun>(h);
  private static ResultsGroup G(HandleRef h) => Of<ResultsGroup>(h);
  private static ResultsVariable V(HandleRef h) => Of<ResultsVariable>(h);
  private static ResultsAxis A(HandleRef h) => Of<ResultsAxis>(h);
  private static ResultsOutputGroup O(HandleRef h) => Of<ResultsOutputGroup>(h);
  private static bool IgnoreCase => ResultsSearch.RunNameCaseSensitivity == 0;

  // ResultsApi and its settings
  public static void delete_ResultsApi(HandleRef h) => Delete(h);
  public static IntPtr ResultsApi_GetRun(string directory, string runName) =>
    Guard(() => New(ResultsSearch.Runs(directory, 1, ResultsSearch.NameEquals(runName)).FirstOrDefault()));
  public static IntPtr ResultsApi_GetRuns__SWIG_0(string root, int scope) => Guard(() => New(ResultsSearch.Runs(root, scope)));
  public static IntPtr ResultsApi_GetRuns__SWIG_1(string root) => ResultsApi_GetRuns__SWIG_0(root, 0);
  public static IntPtr ResultsApi_GetRunsMatchingName__SWIG_0(string root, string runName, int scope) =>
    Guard(() => New(ResultsSearch.Runs(root, scope, ResultsSearch.NameEquals(runName))));
  public static IntPtr ResultsApi_GetRunsMatchingName__SWIG_1(string root, string runName) => ResultsApi_GetRunsMatchingName__SWIG_0(root, runName, 0);
  public static IntPtr ResultsApi_GetRunsMatchingNameRegex__SWIG_0(string root, string pattern, int scope) =>
    Guard(() => New(ResultsSearch.Runs(root, scope, ResultsSearch.NameMatches(pattern))));
  public static IntPtr ResultsApi_GetRunsMatchingNameRegex__SWIG_1(string root, string pattern) => ResultsApi_GetRunsMatchingNameRegex__SWIG_0(root, pattern, 0);
  public static void ResultsApi_ClearRuns() => ResultsSearch.ClearRuns();
  public static bool ResultsApi_WriteOutput__SWIG_0(HandleRef spec, int overwriteBehaviour) =>
    Guard(() => O(spec) is { } output ? output.Write(overwriteBehaviour == 0) : throw new ArgumentNullException(nameof(spec)));
  public static bool ResultsApi_WriteOutput__SWIG_1(HandleRef spec) => ResultsApi_WriteOutput__SWIG_0(spec, 0);

  public static IntPtr new_ResultsApi_CacheSettings() => New(new object());
  public static void delete_ResultsApi_CacheSettings(HandleRef h) => Delete(h);
  public static bool ResultsApi_CacheSettings_PROPERTY_READWRITE_PREFIX_GET_BufferedReadEnabled() => ResultsSearch.BufferedReadEnabled;
  public static void ResultsApi_CacheSettings_PROPERTY_READWRITE_PREFIX_SET_BufferedReadEnabled(bool value) => ResultsSearch.BufferedReadEnabled = value;
  public static int ResultsApi_CacheSettings_PROPERTY_READWRITE_PREFIX_GET_DataTypeForReading() => ResultsSearch.DataTypeForReading;
  public static void ResultsApi_CacheSettings_PROPERTY_READWRITE_PREFIX_SET_DataTypeForReading(int value) => ResultsSearch.DataTypeForReading = value;
  public static bool ResultsApi_CacheSettings_PROPERTY_READWRITE_PREFIX_GET_RunCachingEnabled() => ResultsSearch.RunCachingEnabled;
  public static void ResultsApi_CacheSettings_PROPERTY_READWRITE_PREFIX_SET_RunCachingEnabled(bool value) => ResultsSearch.RunCachingEnabled = value;

  public static IntPtr new_ResultsApi_SearchSettings() => New(new object());
  public static void delete_ResultsApi_SearchSettings(HandleRef h) => Delete(h);
  public static int ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_GET_CalculationTypeFilter() => ResultsSearch.CalculationTypeFilter;
  public static void ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_SET_CalculationTypeFilter(int value) => ResultsSearch.CalculationTypeFilter = value;
  public static bool ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_GET_IncludeUnsupportedCalculations() => ResultsSearch.IncludeUnsupportedCalculations;
  public static void ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_SET_IncludeUnsupportedCalculations(bool value) => ResultsSearch.IncludeUnsupportedCalculations = value;
  public static int ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_GET_CompletionStateFilter() => ResultsSearch.CompletionStateFilter;
  public static void ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_SET_CompletionStateFilter(int value) => ResultsSearch.CompletionStateFilter = value;
  public static int ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_GET_RunNameCaseSensitivity() => ResultsSearch.RunNameCaseSensitivity;
  public static void ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_SET_RunNameCaseSensitivity(int value) => ResultsSearch.RunNameCaseSensitivity = value;
  public static bool ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_GET_ReturnFirstVariableMatch() => ResultsSearch.ReturnFirstVariableMatch;
  public static void ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_SET_ReturnFirstVariableMatch(bool value) => ResultsSearch.ReturnFirstVariableMatch = value;
  public static bool ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_GET_RetryUsingAlternativeName() => ResultsSearch.RetryUsingAlternativeName;
  public static void ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_SET_RetryUsingAlternativeName(bool value) => ResultsSearch.RetryUsingAlternativeName = value;

  // Runs and their iterators
  public static void delete_Run(HandleRef h) => Delete(h);
  public static string Run_PROPERTY_READONLY_PREFIX_Name(HandleRef h) => R(h).Name;
  public static string Run_PROPERTY_READONLY_PREFIX_Directory(HandleRef h) => R(h).Directory;
  public static string Run_PROPERTY_READONLY_PREFIX_TerminationFilePath(HandleRef h) => Path.Combine(R(h).Directory, R(h).Name + Run_TERMINATION_FILE_EXTENSION_get());
  public static string Run_PROPERTY_READONLY_PREFIX_TerminationFileContent(HandleRef h) => R(h).TerminationFileContent;
  public static string Run_PROPERTY_READONLY_PREFIX_MessageFileContent(HandleRef h) => R(h).MessageFileContent;
  public static string Run_PROPERTY_READONLY_PREFIX_VerificationFileContent(HandleRef h) => R(h).VerificationFileContent;
  public static string Run_PROPERTY_READONLY_PREFIX_Timestamp(HandleRef h) => R(h).Timestamp;
  public static double Run_PROPERTY_READONLY_PREFIX_ExecutionDurationSeconds(HandleRef h) => R(h).ExecutionDurationSeconds;
  public static int Run_PROPERTY_READONLY_PREFIX_CompletionState(HandleRef h) => R(h).CompletionState;
  public static bool Run_PROPERTY_READONLY_PREFIX_HasFinished(HandleRef h) => R(h).CompletionState >= 1;
  public static bool Run_PROPERTY_READONLY_PREFIX_WasSuccessful(HandleRef h) => R(h).CompletionState == 1;
  public static bool Run_PROPERTY_READONLY_PREFIX_WasUnsuccessful(HandleRef h) => R(h).CompletionState is >= 2 and <= 4;
  public static string Run_PROPERTY_READONLY_PREFIX_CalculationShortName(HandleRef h) => R(h).CalculationShortName;
  public static string Run_PROPERTY_READONLY_PREFIX_CalculationDescriptiveName(HandleRef h) => R(h).CalculationDescriptiveName;
  public static int Run_PROPERTY_READONLY_PREFIX_CalculationType(HandleRef h) => R(h).CalculationType;
  public static bool Run_PROPERTY_READONLY_PREFIX_IsTurbineSimulation(HandleRef h) => R(h).IsTurbineSimulation;
  public static bool Run_PROPERTY_READONLY_PREFIX_IsSupportingCalculation(HandleRef h) => R(h).IsSupportingCalculation;
  public static bool Run_PROPERTY_READONLY_PREFIX_IsPostProcessingCalculation(HandleRef h) => R(h).IsPostProcessingCalculation;
  public static bool Run_PROPERTY_READONLY_PREFIX_IsCalculationTypeSupported(HandleRef h) => R(h).IsCalculationTypeSupported;
  public static string Run_TERMINATION_FILE_EXTENSION_get() => ".termination";
  public static string Run_VERIFICATION_FILE_EXTENSION_get() => ".verification";
  public static string Run_MESSAGE_FILE_EXTENSION_get() => ".message";
  public static bool Run_ContainsVariable1D(HandleRef h, string name) => FindIn(R(h).Groups.Where(g => g.Dimensions == 1), name, false) != null;
  public static bool Run_ContainsVariable2D(HandleRef h, string name) => FindIn(R(h).Groups.Where(g => g.Dimensions == 2), name, false) != null;
  public static IntPtr Run_GetVariable(HandleRef h, string name) => Guard(() => New(FindIn(R(h).Groups, name, true)));
  public static IntPtr Run_GetVariableFromSpecificGroup(HandleRef h, string name, string group) => Guard(() => New(InGroup(R(h), name, group)));
  public static IntPtr Run_GetGroup__SWIG_0(HandleRef h, string name) =>
    New(R(h).Groups.FirstOrDefault(g => string.Equals(g.Name, name, IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal)));
  public static IntPtr Run_GetGroup__SWIG_1(HandleRef h, uint number) => New(R(h).Groups.FirstOrDefault(g => g.Number == number));
  public static IntPtr Run_GetGroups(HandleRef h) => New(R(h).Groups);
  public static IntPtr Run_GetGroupNames(HandleRef h) => New(R(h).Groups.Select(g => g.Name).ToList());
  public static IntPtr Run_GetGroupNumbers(HandleRef h) => New(R(h).Groups.Select(g => g.Number).ToList());
  public static IntPtr Run_GetVariableNames__SWIG_0(HandleRef h, bool removeDuplicates)
  {
    var names = R(h).Variables().Select(v => v.Name);
    return New((removeDuplicates ? names.Distinct() : names).ToList());
  }
  public static IntPtr Run_GetVariableNames__SWIG_1(HandleRef h) => Run_GetVariableNames__SWIG_0(h, true);
  public static void Run_ClearGroupBuffers(HandleRef h) { foreach (var v in R(h).Variables()) v.HasCachedData = false; }
  public static IntPtr Run_GetVariable1D_Float32__SWIG_0(HandleRef h, string name) => Typed(h, name, null, 1, 0);
  public static IntPtr Run_GetVariable1D_Float32__SWIG_1(HandleRef h, HandleRef v) => Typed(V(v), 1, 0);
  public static IntPtr Run_GetVariable1D_Float64__SWIG_0(HandleRef h, string name) => Typed(h, name, null, 1, 1);
  public static IntPtr Run_GetVariable1D_Float64__SWIG_1(HandleRef h, HandleRef v) => Typed(V(v), 1, 1);
  public static IntPtr Run_GetVariable1D_Int32__SWIG_0(HandleRef h, string name) => Typed(h, name, null, 1, 2);
  public static IntPtr Run_GetVariable1D_Int32__SWIG_1(HandleRef h, HandleRef v) => Typed(V(v), 1, 2);
  public static IntPtr Run_GetVariable1DFromSpecificGroup_Float32(HandleRef h, string name, string group) => Typed(h, name, group, 1, 0);
  public static IntPtr Run_GetVariable1DFromSpecificGroup_Float64(HandleRef h, string name, string group) => Typed(h, name, group, 1, 1);
  public static IntPtr Run_GetVariable1DFromSpecificGroup_Int32(HandleRef h, string name, string group) => Typed(h, name, group, 1, 2);
  public static IntPtr Run_GetVariable2D_Float32__SWIG_0(HandleRef h, string name) => Typed(h, name, null, 2, 0);
  public static IntPtr Run_GetVariable2D_Float32__SWIG_1(HandleRef h, HandleRef v) => Typed(V(v), 2, 0);
  public static IntPtr Run_GetVariable2D_Float64__SWIG_0(HandleRef h, string name) => Typed(h, name, null, 2, 1);
  public static IntPtr Run_GetVariable2D_Float64__SWIG_1(HandleRef h, HandleRef v) => Typed(V(v), 2, 1);
  public static IntPtr Run_GetVariable2D_Int32__SWIG_0(HandleRef h, string name) => Typed(h, name, null, 2, 2);
  public static IntPtr Run_GetVariable2D_Int32__SWIG_1(HandleRef h, HandleRef v) => Typed(V(v), 2, 2);
  public static IntPtr Run_GetVariable2DFromSpecificGroup_Float32(HandleRef h, string name, string group) => Typed(h, name, group, 2, 0);
  public static IntPtr Run_GetVariable2DFromSpecificGroup_Float64(HandleRef h, string name, string group) => Typed(h, name, group, 2, 1);
  public static IntPtr Run_GetVariable2DFromSpecificGroup_Int32(HandleRef h, string name, string group) => Typed(h, name, group, 2, 2);

  /// <summary>A variable of the groups by name; a name in several groups is an error unless ReturnFirstVariableMatch.</summary>
  private static ResultsVariable FindIn(IEnumerable<ResultsGroup> groups, string name, bool strict)
  {
    var found = groups.Select(g => g.Find(name, false)).Where(v => v != null).ToList();
    if (found.Count == 0 && ResultsSearch.RetryUsingAlternativeName)
      found = groups.Select(g => g.Find(name, true)).Where(v => v != null).ToList();
    if (strict && found.Count > 1 && !ResultsSearch.ReturnFirstVariableMatch)
      throw new InvalidOperationException($"The variable '{name}' is in {found.Count} groups; name the group.");
    return found.FirstOrDefault();
  }

  private static ResultsVariable InGroup(ResultsRun run, string name, string group) =>
    FindIn(run.Groups.Where(g => string.Equals(g.Name, group, IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal)), name, true);

  private static IntPtr Typed(HandleRef run, string name, string group, int dimensions, int dataType) =>
    Guard(() => Typed(group == null ? FindIn(R(run).Groups.Where(g => g.Dimensions == dimensions), name, true) : InGroup(R(run), name, group), dimensions, dataType));

  /// <summary>The variable as a typed one: zero unless it has these dimensions and is read as this data type.</summary>
  private static IntPtr Typed(ResultsVariable v, int dimensions, int dataType) =>
    v != null && v.Group.Dimensions == dimensions && ResultsSearch.ReadType(v) == dataType ? New(v) : IntPtr.Zero;

  public static IntPtr new_RunsIterator__SWIG_0(string root, string runName, int scope) => Guard(() => New(new Queue<ResultsRun>(ResultsSearch.Runs(root, scope, ResultsSearch.NameEquals(runName)))));
  public static IntPtr new_RunsIterator__SWIG_1(string root, string runName) => new_RunsIterator__SWIG_0(root, runName, 0);
  public static IntPtr new_RunsIterator__SWIG_2(string root, int scope) => Guard(() => New(new Queue<ResultsRun>(ResultsSearch.Runs(root, scope))));
  public static IntPtr new_RunsIterator__SWIG_3(string root) => new_RunsIterator__SWIG_2(root, 0);
  public static IntPtr new_RunsIteratorRegex__SWIG_0(string root, string pattern, int scope) => Guard(() => New(new Queue<ResultsRun>(ResultsSearch.Runs(root, scope, ResultsSearch.NameMatches(pattern)))));
  public static IntPtr new_RunsIteratorRegex__SWIG_1(string root, string pattern) => new_RunsIteratorRegex__SWIG_0(root, pattern, 0);
  /// <summary>
  /// SWIG's plain upcast hands back the same native pointer cast to the base type; here the object
  /// behind the pointer is passed to New again, as in every upcast of this stub.
  /// </summary>
  public static IntPtr RunsIteratorRegex_SWIGUpcast(IntPtr p) => New(Of<object>(p));
  public static IntPtr RunsIterator_GetNextRun(HandleRef h) => Of<Queue<ResultsRun>>(h) is { Count: > 0 } queue ? New(queue.Dequeue()) : IntPtr.Zero;
  public static void delete_RunsIterator(HandleRef h) => Delete(h);
  public static void delete_RunsIteratorRegex(HandleRef h) => Delete(h);

  // The vectors of runs, groups, variables and independent variables that 055's vector wrappers read
  public static int VectorOfRun_size(HandleRef h) => Of<List<ResultsRun>>(h).Count;
  public static IntPtr VectorOfRun_getitem(HandleRef h, int index) => New(Of<List<ResultsRun>>(h)[index]);
  public static void delete_VectorOfRun(HandleRef h) => Delete(h);
  public static void delete_VectorOfGroup(HandleRef h) => Delete(h);
  public static void delete_VectorOfVariable(HandleRef h) => Delete(h);
  public static void delete_VectorOfIndependentVariable(HandleRef h) => Delete(h);

  // Groups
  public static void delete_Group(HandleRef h) => Delete(h);
  public static void delete_IGroup(HandleRef h) => Delete(h);
  public static string Group_PROPERTY_READONLY_PREFIX_Name(HandleRef h) => G(h).Name;
  public static uint Group_PROPERTY_READONLY_PREFIX_Number(HandleRef h) => G(h).Number;
  public static string Group_PROPERTY_READONLY_PREFIX_HeaderFilePath(HandleRef h) => G(h).Run?.FilePath ?? "";
  public static uint Group_PROPERTY_READONLY_PREFIX_NumberOfVariables(HandleRef h) => (uint)G(h).Variables.Count;
  public static uint Group_PROPERTY_READONLY_PREFIX_NumberOfIndependentVariables(HandleRef h) => (uint)G(h).Axes.Count;
  public static bool Group_PROPERTY_READONLY_PREFIX_IsOneDimensional(HandleRef h) => G(h).Dimensions == 1;
  public static bool Group_PROPERTY_READONLY_PREFIX_IsTwoDimensional(HandleRef h) => G(h).Dimensions == 2;
  public static string Group_PROPERTY_READONLY_PREFIX_CalculationShortName(HandleRef h) => G(h).Run?.CalculationShortName ?? "";
  public static string Group_PROPERTY_READONLY_PREFIX_CalculationDescriptiveName(HandleRef h) => G(h).Run?.CalculationDescriptiveName ?? "";
  public static int Group_PROPERTY_READONLY_PREFIX_CalculationType(HandleRef h) => G(h).Run?.CalculationType ?? -1;
  public static string Group_PROPERTY_READONLY_PREFIX_Config(HandleRef h) => G(h).Config;
  public static double Group_PROPERTY_READONLY_PREFIX_TimeDomainSimulationLength(HandleRef h) => Length(G(h));
  public static double Group_PROPERTY_READONLY_PREFIX_TimeDomainSimulationOutputTimestep(HandleRef h) => G(h).Primary?.Step ?? 0;
  public static double Group_PROPERTY_READONLY_PREFIX_TimeDomainSimulationOutputStartTime(HandleRef h) => G(h).Primary?.Start ?? 0;
  public static uint Group_PROPERTY_READONLY_PREFIX_DataPointCount(HandleRef h) => G(h).DataPointCount;
  public static int Group_PROPERTY_READONLY_PREFIX_VariableDataType(HandleRef h) => G(h).DataType;
  public static int Group_PROPERTY_READONLY_PREFIX_VariableDataFormat(HandleRef h) => G(h).DataFormat;
  public static bool Group_PROPERTY_READONLY_PREFIX_IsBuffered(HandleRef h) => ResultsSearch.BufferedReadEnabled && G(h).Variables.Any(v => v.HasCachedData);
  public static uint Group_GetBufferSize(HandleRef h) => (uint)G(h).Variables.Where(v => v.HasCachedData).Sum(v => v.Data.Sum(r => r.Count));
  public static void Group_ClearBuffer(HandleRef h) { foreach (var v in G(h).Variables) v.HasCachedData = false; }
  public static string Group_GetLastStatusMessage(HandleRef h) => "";
  public static bool Group_HasStatusMessage(HandleRef h) => false;
  public static IntPtr Group_GetVariable(HandleRef h, string name) => New(FindIn([G(h)], name, true));
  public static IntPtr Group_GetVariables(HandleRef h) => New(G(h).Variables);
  public static IntPtr Group_GetVariableNames(HandleRef h) => New(G(h).Variables.Select(v => v.Name).ToList());
  public static bool Group_ContainsVariable1D(HandleRef h, string name) => G(h).Dimensions == 1 && G(h).Find(name, false) != null;
  public static bool Group_ContainsVariable2D(HandleRef h, string name) => G(h).Dimensions == 2 && G(h).Find(name, false) != null;
  public static IntPtr Group_GetIndependentVariable__SWIG_0(HandleRef h, string name) => New(G(h).Axes.FirstOrDefault(a => a.Name == name));
  public static IntPtr Group_GetIndependentVariable__SWIG_1(HandleRef h, int id) => New(G(h).Axes.ElementAtOrDefault(id));
  public static IntPtr Group_GetIndependentVariables(HandleRef h) => New(G(h).Axes);
  public static IntPtr Group_GetVariable1D_Float32__SWIG_0(HandleRef h, string name) => Typed(G(h).Find(name, false), 1, 0);
  public static IntPtr Group_GetVariable1D_Float32__SWIG_1(HandleRef h, HandleRef v) => Typed(V(v), 1, 0);
  public static IntPtr Group_GetVariable1D_Float64__SWIG_0(HandleRef h, string name) => Typed(G(h).Find(name, false), 1, 1);
  public static IntPtr Group_GetVariable1D_Float64__SWIG_1(HandleRef h, HandleRef v) => Typed(V(v), 1, 1);
  public static IntPtr Group_GetVariable1D_Int32__SWIG_0(HandleRef h, string name) => Typed(G(h).Find(name, false), 1, 2);
  public static IntPtr Group_GetVariable1D_Int32__SWIG_1(HandleRef h, HandleRef v) => Typed(V(v), 1, 2);
  public static IntPtr Group_GetVariable2D_Float32__SWIG_0(HandleRef h, string name) => Typed(G(h).Find(name, false), 2, 0);
  public static IntPtr Group_GetVariable2D_Float32__SWIG_1(HandleRef h, HandleRef v) => Typed(V(v), 2, 0);
  public static IntPtr Group_GetVariable2D_Float64__SWIG_0(HandleRef h, string name) => Typed(G(h).Find(name, false), 2, 1);
  public static IntPtr Group_GetVariable2D_Float64__SWIG_1(HandleRef h, HandleRef v) => Typed(V(v), 2, 1);
  public static IntPtr Group_GetVariable2D_Int32__SWIG_0(HandleRef h, string name) => Typed(G(h).Find(name, false), 2, 2);
  public static IntPtr Group_GetVariable2D_Int32__SWIG_1(HandleRef h, HandleRef v) => Typed(V(v), 2, 2);

  private static double Length(ResultsGroup g) => g.Primary is { Step: { } step } axis ? step * Math.Max(0, axis.Count - 1) : 0;

  // Variables and series
  public static void delete_Variable(HandleRef h) => Delete(h);
  public static string Variable_PROPERTY_READONLY_PREFIX_Name(HandleRef h) => V(h).Name;
  public static string Variable_PROPERTY_READONLY_PREFIX_SIUnit(HandleRef h) => V(h).SiUnit;
  public static string Variable_PROPERTY_READONLY_PREFIX_QuantityCode(HandleRef h) => V(h).QuantityCode;
  public static uint Variable_PROPERTY_READONLY_PREFIX_NumberOfIndependentVariables(HandleRef h) => (uint)V(h).Group.Axes.Count;
  public static bool Variable_PROPERTY_READONLY_PREFIX_IsOneDimensional(HandleRef h) => V(h).Group.Dimensions == 1;
  public static bool Variable_PROPERTY_READONLY_PREFIX_IsTwoDimensional(HandleRef h) => V(h).Group.Dimensions == 2;
  public static string Variable_PROPERTY_READONLY_PREFIX_ParentGroupName(HandleRef h) => V(h).Group.Name;
  public static uint Variable_PROPERTY_READONLY_PREFIX_ParentGroupNumber(HandleRef h) => V(h).Group.Number;
  public static string Variable_PROPERTY_READONLY_PREFIX_ParentGroupHeaderFileFullPath(HandleRef h) => V(h).Group.Run?.FilePath ?? "";
  public static double Variable_PROPERTY_READONLY_PREFIX_TimeDomainSimulationLength(HandleRef h) => Length(V(h).Group);
  public static double Variable_PROPERTY_READONLY_PREFIX_TimeDomainSimulationOutputTimestep(HandleRef h) => V(h).Group.Primary?.Step ?? 0;
  public static double Variable_PROPERTY_READONLY_PREFIX_TimeDomainSimulationOutputStartTime(HandleRef h) => V(h).Group.Primary?.Start ?? 0;
  public static uint Variable_PROPERTY_READONLY_PREFIX_DataPointCount(HandleRef h) => V(h).PointCount;
  public static int Variable_PROPERTY_READONLY_PREFIX_DataType(HandleRef h) => ResultsSearch.ReadType(V(h));
  public static int Variable_PROPERTY_READONLY_PREFIX_DataFormat(HandleRef h) => V(h).Group.DataFormat;
  public static bool Variable_PROPERTY_READONLY_PREFIX_HasCachedData(HandleRef h) => V(h).HasCachedData;
  public static IntPtr Variable_GetIndependentVariables(HandleRef h) => New(V(h).Group.Axes);
  public static string Variable_GetLastStatusMessage(HandleRef h) => "";
  public static bool Variable_HasStatusMessage(HandleRef h) => false;
  public static void Variable_ClearData(HandleRef h) => V(h).HasCachedData = false;

  public static void delete_ISeries(HandleRef h) => Delete(h);
  public static bool ISeries_Equals(HandleRef h, HandleRef other) => ReferenceEquals(V(h), V(other));
  public static uint ISeries_GetPointCount(HandleRef h) => V(h).PointCount;
  public static IntPtr ISeries_GetGroup(HandleRef h) => New(V(h).Group);
  /// <summary>gh.CalcResults.DataType: Float32 1, Float64 2, Integer32 4.</summary>
  public static int ISeries_GetDataType(HandleRef h) => ResultsSearch.ReadType(V(h)) switch { 0 => 1, 1 => 2, _ => 4 };
  public static string ISeries_GetName(HandleRef h) => V(h).Name;
  public static string ISeries_GetQuantityCode(HandleRef h) => V(h).QuantityCode;
  public static uint ISeries_GetIndexOfMaximum(HandleRef h, uint secondary) => IndexOf(Read(V(h), secondary), Enumerable.Max);
  public static uint ISeries_GetIndexOfMinimum(HandleRef h, uint secondary) => IndexOf(Read(V(h), secondary), Enumerable.Min);
  public static double ISeries_GetMean(HandleRef h, uint secondary) => Read(V(h), secondary).DefaultIfEmpty(0).Average();
  /// <summary>The value as a handle to a boxed number of the series' data type.</summary>
  public static IntPtr ISeries_GetData(HandleRef h, uint point, uint secondary) =>
    Guard(() => ResultsSearch.ReadType(V(h)) switch { 0 => New((float)Read(V(h), secondary)[(int)point]), 1 => New(Read(V(h), secondary)[(int)point]), _ => New((int)Read(V(h), secondary)[(int)point]) });
  public static bool ISeries_HasCachedData(HandleRef h) => V(h).HasCachedData;
  public static void ISeries_ClearData(HandleRef h, bool fromIncrementalWrite) => V(h).HasCachedData = false;

  private static List<double> Read(ResultsVariable v, uint secondary = 0)
  {
    v.HasCachedData = true;
    return v.Row((int)secondary);
  }

  private static uint IndexOf(List<double> values, Func<IEnumerable<double>, double> pick) =>
    values.Count == 0 ? 0 : (uint)values.IndexOf(pick(values));

  /// <summary>This variable's value where the named variable of its group reaches its extreme.</summary>
  private static double Contemporaneous(HandleRef h, string name, Func<IEnumerable<double>, double> pick) => Guard(() =>
  {
    var other = Read(V(h).Group.Find(name, false) ?? throw new ArgumentException($"The group '{V(h).Group.Name}' has no variable '{name}'."));
    return Read(V(h))[(int)IndexOf(other, pick)];
  });

  private static double Max(HandleRef h) => Read(V(h)).DefaultIfEmpty(0).Max();
  private static double Min(HandleRef h) => Read(V(h)).DefaultIfEmpty(0).Min();
  private static double Mean(HandleRef h) => Read(V(h)).DefaultIfEmpty(0).Average();

  public static IntPtr Variable1D_Float32_SWIGSmartPtrUpcast(IntPtr p) => New(Of<object>(p));
  public static void delete_Variable1D_Float32(HandleRef h) => Delete(h);
  public static IntPtr Variable1D_Float32_GetData(HandleRef h) => New(Read(V(h)).Select(x => (float)x).ToList());
  public static IntPtr Variable1D_Float32_GetIndependentVariable(HandleRef h) => New(V(h).Group.Primary);
  public static bool Variable1D_Float32_IndependentVariableHasNumericValues(HandleRef h) => V(h).Group.Primary?.HasNumericValues ?? false;
  public static double Variable1D_Float32_GetMean(HandleRef h) => Mean(h);
  public static float Variable1D_Float32_GetMaximum(HandleRef h) => (float)Max(h);
  public static float Variable1D_Float32_GetMinimum(HandleRef h) => (float)Min(h);
  public static float Variable1D_Float32_GetMinimumContemporaneous(HandleRef h, string name) => (float)Contemporaneous(h, name, Enumerable.Min);
  public static float Variable1D_Float32_GetMaximumContemporaneous(HandleRef h, string name) => (float)Contemporaneous(h, name, Enumerable.Max);
  public static bool Variable1D_Float32_PROPERTY_READONLY_PREFIX_HasCachedData(HandleRef h) => V(h).HasCachedData;
  public static void Variable1D_Float32_ClearData(HandleRef h) => V(h).HasCachedData = false;

  public static IntPtr Variable1D_Float64_SWIGSmartPtrUpcast(IntPtr p) => New(Of<object>(p));
  public static void delete_Variable1D_Float64(HandleRef h) => Delete(h);
  public static IntPtr Variable1D_Float64_GetData(HandleRef h) => New(Read(V(h)).ToList());
  public static IntPtr Variable1D_Float64_GetIndependentVariable(HandleRef h) => New(V(h).Group.Primary);
  public static bool Variable1D_Float64_IndependentVariableHasNumericValues(HandleRef h) => V(h).Group.Primary?.HasNumericValues ?? false;
  public static double Variable1D_Float64_GetMean(HandleRef h) => Mean(h);
  public static double Variable1D_Float64_GetMaximum(HandleRef h) => Max(h);
  public static double Variable1D_Float64_GetMinimum(HandleRef h) => Min(h);
  public static double Variable1D_Float64_GetMinimumContemporaneous(HandleRef h, string name) => Contemporaneous(h, name, Enumerable.Min);
  public static double Variable1D_Float64_GetMaximumContemporaneous(HandleRef h, string name) => Contemporaneous(h, name, Enumerable.Max);
  public static bool Variable1D_Float64_PROPERTY_READONLY_PREFIX_HasCachedData(HandleRef h) => V(h).HasCachedData;
  public static void Variable1D_Float64_ClearData(HandleRef h) => V(h).HasCachedData = false;

  public static IntPtr Variable1D_Int32_SWIGSmartPtrUpcast(IntPtr p) => New(Of<object>(p));
  public static void delete_Variable1D_Int32(HandleRef h) => Delete(h);
  public static IntPtr Variable1D_Int32_GetData(HandleRef h) => New(Read(V(h)).Select(x => (int)x).ToList());
  public static IntPtr Variable1D_Int32_GetIndependentVariable(HandleRef h) => New(V(h).Group.Primary);
  public static bool Variable1D_Int32_IndependentVariableHasNumericValues(HandleRef h) => V(h).Group.Primary?.HasNumericValues ?? false;
  public static double Variable1D_Int32_GetMean(HandleRef h) => Mean(h);
  public static int Variable1D_Int32_GetMaximum(HandleRef h) => (int)Max(h);
  public static int Variable1D_Int32_GetMinimum(HandleRef h) => (int)Min(h);
  public static int Variable1D_Int32_GetMinimumContemporaneous(HandleRef h, string name) => (int)Contemporaneous(h, name, Enumerable.Min);
  public static int Variable1D_Int32_GetMaximumContemporaneous(HandleRef h, string name) => (int)Contemporaneous(h, name, Enumerable.Max);
  public static bool Variable1D_Int32_PROPERTY_READONLY_PREFIX_HasCachedData(HandleRef h) => V(h).HasCachedData;
  public static void Variable1D_Int32_ClearData(HandleRef h) => V(h).HasCachedData = false;

  public static IntPtr Variable2D_Float32_SWIGSmartPtrUpcast(IntPtr p) => New(Of<object>(p));
  public static void delete_Variable2D_Float32(HandleRef h) => Delete(h);
  public static IntPtr Variable2D_Float32_GetDataForAllIndependentVariableValues(HandleRef h)
  {
    V(h).HasCachedData = true;
    return New(V(h).Data.Select(row => row.Select(x => (float)x).ToList()).ToList());
  }
  public static IntPtr Variable2D_Float32_GetIndependentVariable(HandleRef h, int id) => New(V(h).Group.Axes.ElementAtOrDefault(id));
  public static IntPtr Variable2D_Float64_SWIGSmartPtrUpcast(IntPtr p) => New(Of<object>(p));
  public static void delete_Variable2D_Float64(HandleRef h) => Delete(h);
  public static IntPtr Variable2D_Int32_SWIGSmartPtrUpcast(IntPtr p) => New(Of<object>(p));
  public static void delete_Variable2D_Int32(HandleRef h) => Delete(h);

  // Independent variables (axes)
  public static void delete_IndependentVariable(HandleRef h) => Delete(h);
  public static string IndependentVariable_PROPERTY_READONLY_PREFIX_Name(HandleRef h) => A(h).Name;
  public static string IndependentVariable_PROPERTY_READONLY_PREFIX_SIUnit(HandleRef h) => A(h).SiUnit;
  public static bool IndependentVariable_PROPERTY_READONLY_PREFIX_HasNumericValues(HandleRef h) => A(h).HasNumericValues;
  public static int IndependentVariable_PROPERTY_READONLY_PREFIX_AxisType(HandleRef h) => A(h).AxisType;
  public static uint IndependentVariable_PROPERTY_READONLY_PREFIX_NumberOfValues(HandleRef h) => (uint)A(h).Count;
  public static IntPtr IndependentVariable_GetValuesAsString(HandleRef h) => New(A(h).Strings());
  public static IntPtr IndependentVariable_GetValuesAsNumber(HandleRef h) => New(A(h).Numbers());
  public static IntPtr new_IndependentVariable__SWIG_0(string name, string siUnit, HandleRef labels) =>
    New(new ResultsAxis { Name = name, SiUnit = siUnit, Values = Of<List<double>>(labels)?.ToList() ?? new() });
  public static IntPtr new_IndependentVariable__SWIG_1(string name, string siUnit, HandleRef labels) =>
    New(new ResultsAxis { Name = name, SiUnit = siUnit, Labels = Of<List<string>>(labels)?.ToList() ?? new() });
  public static IntPtr new_IndependentVariable__SWIG_2(string name, string siUnit, double start, double step) =>
    New(new ResultsAxis { Name = name, SiUnit = siUnit, Start = start, Step = step });

  // Output groups, written by ResultsApi.WriteOutput
  public static void delete_IOutputSpecification(HandleRef h) => Delete(h);
  public static string IOutputSpecification_PROPERTY_READONLY_PREFIX_Path(HandleRef h) => O(h).Path;
  public static string IOutputSpecification_PROPERTY_READONLY_PREFIX_Name(HandleRef h) => O(h).Name;
  public static int IOutputSpecification_PROPERTY_READONLY_PREFIX_FileFormat(HandleRef h) => 0;
  public static IntPtr OutputGroup_SWIGUpcast(IntPtr p) => New(Of<object>(p));
  public static void delete_OutputGroup(HandleRef h) => Delete(h);
  public static string OutputGroup_PROPERTY_READONLY_PREFIX_Path(HandleRef h) => O(h).Path;
  public static string OutputGroup_PROPERTY_READONLY_PREFIX_Name(HandleRef h) => O(h).Name;
  public static int OutputGroup_PROPERTY_READONLY_PREFIX_FileFormat(HandleRef h) => 0;
  public static string OutputGroup_PROPERTY_READONLY_PREFIX_DataSource(HandleRef h) => O(h).DataSource;
  public static string OutputGroup_PROPERTY_READONLY_PREFIX_Config(HandleRef h) => O(h).Config;
  public static int OutputGroup_PROPERTY_READONLY_PREFIX_VariableDataFormat(HandleRef h) => O(h).DataFormat;
  public static string OutputGroup_PROPERTY_READONLY_PREFIX_DataFilePath(HandleRef h) => O(h).DataFilePath;
  public static uint OutputGroup_PROPERTY_READONLY_PREFIX_NumberOfVariables(HandleRef h) => (uint)O(h).Variables.Count;
  public static uint OutputGroup_PROPERTY_READONLY_PREFIX_DataPointCount(HandleRef h) => O(h).DataPointCount;
  public static bool OutputGroup_PROPERTY_READWRITE_PREFIX_GET_TEFileCreationEnabled(HandleRef h) => O(h).TEFileCreationEnabled;
  public static void OutputGroup_PROPERTY_READWRITE_PREFIX_SET_TEFileCreationEnabled(HandleRef h, bool value) => O(h).TEFileCreationEnabled = value;
  public static bool OutputGroup_PROPERTY_READWRITE_PREFIX_GET_HeaderFileStatsEnabled(HandleRef h) => O(h).HeaderFileStatsEnabled;
  public static void OutputGroup_PROPERTY_READWRITE_PREFIX_SET_HeaderFileStatsEnabled(HandleRef h, bool value) => O(h).HeaderFileStatsEnabled = value;

  private static IntPtr NewOutput(string path, string name, string dataSource, string config, HandleRef axis, int format, int dataType)
  {
    var output = new ResultsOutputGroup { Path = path, Name = name, DataSource = dataSource, Config = config, DataFormat = format, DataType = dataType };
    output.Axis = A(axis) ?? new ResultsAxis();
    return New(output);
  }

  private static void AddVariable(HandleRef h, string name, string siUnit, IEnumerable<double> data) =>
    Guard(() => O(h).Variables.Add(new ResultsVariable { Name = name, SiUnit = siUnit, Data = { data?.ToList() ?? new() } }));

  private static void AppendData(HandleRef h, string name, IEnumerable<double> data) => Guard(() => O(h).Variable(name).Data[0].AddRange(data));

  public static IntPtr new_OutputGroup1D_Float32__SWIG_0(string path, string name, string dataSource, string config, HandleRef axis, int format) => NewOutput(path, name, dataSource, config, axis, format, 0);
  public static IntPtr new_OutputGroup1D_Float32__SWIG_1(string path, string name, string dataSource, string config, HandleRef axis) => NewOutput(path, name, dataSource, config, axis, 0, 0);
  public static IntPtr OutputGroup1D_Float32_SWIGUpcast(IntPtr p) => New(Of<object>(p));
  public static void delete_OutputGroup1D_Float32(HandleRef h) => Delete(h);
  public static void OutputGroup1D_Float32_AddVariable(HandleRef h, string name, string siUnit) => AddVariable(h, name, siUnit, null);
  public static void OutputGroup1D_Float32_AddVariableWithData(HandleRef h, string name, string siUnit, HandleRef data) => AddVariable(h, name, siUnit, Of<List<float>>(data)?.Select(x => (double)x));
  public static void OutputGroup1D_Float32_AppendData(HandleRef h, string name, HandleRef data) => AppendData(h, name, Of<List<float>>(data).Select(x => (double)x));
  public static IntPtr new_OutputGroup1D_Float64__SWIG_0(string path, string name, string dataSource, string config, HandleRef axis, int format) => NewOutput(path, name, dataSource, config, axis, format, 1);
  public static IntPtr new_OutputGroup1D_Float64__SWIG_1(string path, string name, string dataSource, string config, HandleRef axis) => NewOutput(path, name, dataSource, config, axis, 0, 1);
  public static IntPtr OutputGroup1D_Float64_SWIGUpcast(IntPtr p) => New(Of<object>(p));
  public static void delete_OutputGroup1D_Float64(HandleRef h) => Delete(h);
  public static void OutputGroup1D_Float64_AddVariable(HandleRef h, string name, string siUnit) => AddVariable(h, name, siUnit, null);
  public static void OutputGroup1D_Float64_AddVariableWithData(HandleRef h, string name, string siUnit, HandleRef data) => AddVariable(h, name, siUnit, Of<List<double>>(data));
  public static void OutputGroup1D_Float64_AppendData(HandleRef h, string name, HandleRef data) => AppendData(h, name, Of<List<double>>(data));
}
