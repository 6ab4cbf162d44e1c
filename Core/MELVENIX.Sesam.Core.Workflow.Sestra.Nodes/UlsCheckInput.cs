/*
 * Gathers the inputs for a ULS check run. These are a buckling check, the capacity models and a
 * FEM model, plus directives for material factor, buckling support type, load factors and time
 * history. Lookups keyed by capacity model return a code checker, a ULS model and nested final
 * segment result points. The constructor body stores nothing, and every getter returns null,
 * default or true. Internal setters discard their values. Only ResultOutputConfiguration reads its
 * backing field, and nothing assigns that field, so it reads as null.
 */
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Assign;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders;
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.Core;
using System.Runtime.CompilerServices;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

/// <summary>
/// Read-only view exposing just the material factor, the buckling support type directive and the
/// simplified-check flag.
/// </summary>
public interface IUlsCheckInput
{
    MaterialFactorDirective MaterialFactor { get; }
    BucklingSupportTypeDirective BucklingSupportTypeDirective { get; }
    bool RunSimplifiedCheck { get; }
}

public class UlsCheckInput : IUlsCheckInput
{
    private readonly BucklingCheck bucklingCheck;
    private readonly EntSGCMn[] capacityModels;

    private readonly Dictionary<EntSGCMn, IUlsThisModel> ulsModels;
    private readonly Dictionary<EntSGCMn, UlsSgcmChecker> codeCheckers;

    /// <summary>
    /// Keyed by capacity model, then by an int, then by two ISifIndex levels, the inner one sorted
    /// by key. Each path ends in a list of element unit domain results.
    /// </summary>
    private readonly Dictionary<EntSGCMn, Dictionary<int, Dictionary<ISifIndex, SortedDictionary<ISifIndex, List<UlsElementUnitDomainResultData>>>>>
        finalSegmentResultPointsByUlsModel;
    private readonly IUlsFemModel ulsFemModel;
    private TimeHistoryBucklingTimeDirective timeHistoryDirective;
    private BucklingSupportTypeDirective bucklingSupportTypeDirective;
    private BucklingLoadFactorsDirective loadFactors;
    private MaterialFactorDirective materialFactor;
    private ResultOutputConfiguration resultOutputConfiguration;

    /// <summary>
    /// usageFactorsOnly is true when the caller omits it; the body keeps none of the arguments.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public UlsCheckInput(BucklingCheck bucklingCheck, IEnumerable<EntSGCMn> capacityModels,
                         IUlsFemModel ulsFemModel, EngineeringTolerances tolerances,
                         UlsJnlWorkflowData workflowData, bool usageFactorsOnly = true)
    {
    }

    public string RunId
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => null;
    }

    public IUlsFemModel UlsFemModel
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => null;
    }

    public EntSGCMn[] CapacityModels
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => null;
    }

    /// <summary>
    /// Returns the default value of BucklingCheckOptions.
    /// </summary>
    public BucklingCheckOptions BucklingCheckType
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => default;
    }

    /// <summary>
    /// Always true, which is also what callers see through IUlsCheckInput.RunSimplifiedCheck.
    /// </summary>
    public bool RunSimplifiedCheck
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return true; }
    }

    /// <summary>
    /// The setter is internal, so only code in this assembly can call it, and it discards the
    /// directive it receives.
    /// </summary>
    public TimeHistoryBucklingTimeDirective TimeHistoryDirective
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => null;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal set {}
    }

    public BucklingSupportTypeDirective BucklingSupportTypeDirective
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => null;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal set {}
    }

    public BucklingLoadFactorsDirective LoadFactors
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => null;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal set {}
    }

    public MaterialFactorDirective MaterialFactor
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => null;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal set {}
    }

    /// <summary>
    /// The getter reads the private field, but the public setter does not write it and no code here
    /// assigns it, so the value read is null.
    /// </summary>
    public ResultOutputConfiguration ResultOutputConfiguration
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return resultOutputConfiguration; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { }
    }

    /// <summary>
    /// Returns null for any capacity model, including one not in CapacityModels, and does not
    /// throw.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public UlsSgcmChecker GetCodeChecker(EntSGCMn capacityModel)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IUlsThisModel GetUlsModel(EntSGCMn capacityModel)
    {
        return null;
    }

    /// <summary>
    /// Returns null for every cm passed in.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Dictionary<int, Dictionary<ISifIndex, SortedDictionary<ISifIndex, List<UlsElementUnitDomainResultData>>>>
        GetFinalSegmentResultPointsByUlsModel(EntSGCMn cm)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void BuildCodeChecker(EntSGCMn cm, UlsJnlWorkflowData workflowData)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ProcessUlsModel(IUlsThisModel um) 
    {
    }
}
