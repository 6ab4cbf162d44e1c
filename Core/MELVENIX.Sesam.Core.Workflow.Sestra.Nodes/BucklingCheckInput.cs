/*
 * Prepares the inputs for a ULS buckling code-check run. For each capacity model it builds a ULS
 * model, a code checker bound to this input, the model's result points and one checker model per
 * connection, then exposes them by capacity model through lookup methods. A capacity model whose
 * setup throws is logged and left out. One whose result points fail stays in CapacityModels but
 * has no result points and no built checker. Only the effective-width and support-type directives
 * come from the workflow data here; the other directives have internal setters for assembly code
 * to fill.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Assign;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

public class BucklingCheckInput :UlsRunCheckInputBase, IBucklingCheckInput
{
    private readonly BucklingCheck bucklingCheck;
    private readonly EntSGCMn[] capacityModels;
    private readonly Dictionary<EntSGCMn, IUlsThisModel> ulsModels;
    private readonly Dictionary<EntSGCMn, UlsSgcmChecker> codeCheckers;
    private readonly Dictionary<EntSGCMn, Dictionary<int, Dictionary<ISifIndex, SortedDictionary<ISifIndex, List<UlsElementUnitDomainResultData>>>>> finalSegmentResultPointsByUlsModel;

    public BucklingCheckInput(
        BucklingCheck bucklingCheck,
        IEnumerable<EntSGCMn> capacityModels,
        IUlsFemModel ulsFemModel,
        EngineeringTolerances tolerances,
        UlsJnlWorkflowData workflowData,
        bool usageFactorsOnly = true)
    : base(bucklingCheck.RunName)
    {
        // Each directive is copied only when the workflow data flags it as assigned or defined;
        // otherwise the property keeps its default value.
        if (workflowData.EffectiveWidthMethodDirectiveIsAssigned)
        {
            EffectiveWidthMethod = workflowData.EffectiveWidthMethod;
        }
        if (workflowData.BucklingSupportTypeDirectiveIsDefined)
        {
            BucklingSupportTypeDirective = workflowData.BucklingSupportType;
        }

        ResultOutputConfiguration = new ResultOutputConfiguration
        {
            UsageFactorsOnly = usageFactorsOnly,
            ResultOutputUfThreshold = 0.0,
            MaxResult = true,
        };
        UlsFemModel = ulsFemModel;
        this.bucklingCheck = bucklingCheck;
        ulsModels = [];
        codeCheckers = [];
        finalSegmentResultPointsByUlsModel = [];

        // Each capacity model is set up on its own, so an exception for one model is logged and
        // the loop goes on with the next.
        foreach (var cm in capacityModels)
        {
            try
            {
                // Each model gets fresh default analysis and control settings, with null passed
                // for the third argument.
                var ulsModel = UlsThisModelFactory.Create(
                    new UlsAnalysisOptionSettings(),
                    cm,
                    null,
                    ulsFemModel,
                    tolerances,
                    new UlsControlOptionSettings());

                // The checker must exist before BuildCodeChecker runs, because BuildCodeChecker
                // looks it up by key. A key already present makes Add throw, and the catch below
                // then skips that model.
                codeCheckers.Add(ulsModel.CapacityModel, new UlsSgcmChecker(ulsModel, this));

                // This has to run before BuildCodeChecker, which decides whether to build by
                // checking for this model's result-point entry.
                AddFinalSegmentResultPoints(ulsModel);
                BuildCodeChecker(ulsModel.CapacityModel, workflowData);
                // Added only after every earlier step has returned, so ulsModels holds just the
                // models that got through setup.
                ulsModels.Add(cm, ulsModel);
            }
            catch (Exception ex)
            {
                // The exception is swallowed after logging, so the constructor never fails because
                // of a single capacity model.
                Logger.WriteLine($"{DateTime.Now:T} *** Aborts current buckling model -- Name: {cm.Name.ToString(CultureInfo.InvariantCulture)}, Id: "
                                 + $"{cm.Id.ToString(CultureInfo.InvariantCulture)}{Environment.NewLine}{ex.Message}", false);
            }
        }

        // Built from ulsModels rather than the capacityModels argument, so models that threw
        // during setup are missing from CapacityModels.
        this.capacityModels = ulsModels.Values.Select(um => um.CapacityModel).ToArray();

        // Every exception from reading GetResultPoints is caught and logged. A failed model
        // therefore just has no entry, which BuildCodeChecker later reports as "No results".
        void AddFinalSegmentResultPoints(IUlsThisModel um)
        {
            try
            {
                finalSegmentResultPointsByUlsModel.Add(um.CapacityModel, um.GetResultPoints);
            }
            catch (SesamCoreUlsAlphaLimitExceededException ex)
            {
                Logger.WriteLine($"{DateTime.Now:T} *** Aborts current buckling model -- Name: {um.CapacityModel.Name.ToString(CultureInfo.InvariantCulture)}, Id: "
                                 + $"{um.CapacityModel.Id.ToString(CultureInfo.InvariantCulture)}{Environment.NewLine}{ex.Message}", false);
            }
            catch (SesamCoreUlsBetaLimitExceededException ex)
            {
                Logger.WriteLine($"{DateTime.Now:T} *** Aborts current buckling model -- Name: {um.CapacityModel.Name.ToString(CultureInfo.InvariantCulture)}, Id: "
                                 + $"{um.CapacityModel.Id.ToString(CultureInfo.InvariantCulture)}{Environment.NewLine}{ex.Message}", false);
            }
            catch (SesamCoreUlsCapacityModelException ex)
            {
                Logger.WriteLine($"{DateTime.Now:T} *** Aborts current buckling model -- Name: {um.CapacityModel.Name.ToString(CultureInfo.InvariantCulture)}, Id: "
                                 + $"{um.CapacityModel.Id.ToString(CultureInfo.InvariantCulture)}{Environment.NewLine}{ex.Message}", false);
            }
            catch (Exception ex)
            {
                Logger.WriteLine($"{DateTime.Now:T} *** Aborts current buckling model -- Name: {um.CapacityModel.Name.ToString(CultureInfo.InvariantCulture)}, Id: "
                                 + $"{um.CapacityModel.Id.ToString(CultureInfo.InvariantCulture)}{Environment.NewLine}{ex.Message}", false);
            }
        }

        // Warnings from all kept models are joined with no separator, and the log line is written
        // only when the combined text is non-empty.
        var warnings = string.Empty;
        foreach (var um in ulsModels.Values)
        {
            warnings += um.CheckForUlsAnalysisWarning;
        }

        if (warnings.Length > 0)
        {
            Logger.WriteLine($"{DateTime.Now:T}" + " Warnings from 'ComputeResultPoints': " + Environment.NewLine + warnings, false);
        }
    }

    public IUlsFemModel UlsFemModel { get; }
    public EntSGCMn[] CapacityModels => capacityModels;
    public BucklingCheckOptions BucklingCheckType => bucklingCheck.Option;
    public bool RunSimplifiedCheck => BucklingCheckType == BucklingCheckOptions.Simplified;
    public TimeHistoryBucklingTimeDirective TimeHistoryDirective { get; internal set; }

    /// <summary>
    /// Hands the time-history directive to the base class. It stays at its default unless assembly
    /// code sets TimeHistoryDirective.
    /// </summary>
    protected override ITimeHistoryDirective GetTimeHistoryDirective() => TimeHistoryDirective;
    public BucklingSupportTypeDirective BucklingSupportTypeDirective { get; internal set; }
    public BucklingLoadFactorsDirective LoadFactors { get; internal set; }
    public MaterialFactorDirective MaterialFactor { get; internal set; }
    public EffectiveWidthMethodDirective EffectiveWidthMethod { get; internal set; }

    /// <summary>
    /// Returns false with a null checker when the capacity model has no registered checker.
    /// </summary>
    public bool TryGetCodeChecker(EntSGCMn capacityModel, out UlsSgcmChecker? codeChecker)
    {
        codeChecker = codeCheckers.GetValueOrDefault(capacityModel);
        return codeChecker != null;
    }

    /// <summary>
    /// Returns false with null when the capacity model was skipped during construction.
    /// </summary>
    public bool TryGetUlsModel(EntSGCMn capacityModel, out IUlsThisModel? ulsModel)
    {
        ulsModel = ulsModels.GetValueOrDefault(capacityModel, null);
        return ulsModel != null;
    }

    /// <summary>
    /// Returns null for a model that is unknown or whose result-point computation failed.
    /// </summary>
    public Dictionary<int, Dictionary<ISifIndex, SortedDictionary<ISifIndex, List<UlsElementUnitDomainResultData>>>>? GetFinalSegmentResultPointsByUlsModel(EntSGCMn cm)
    {
        return finalSegmentResultPointsByUlsModel.GetValueOrDefault(cm);
    }


    /// <summary>
    /// Models without result points are logged and skipped. Otherwise the checker builds one model
    /// per connection id of the capacity model, and every call shares the same workflow data.
    /// </summary>
    private void BuildCodeChecker(EntSGCMn cm, UlsJnlWorkflowData workflowData)
    {
        if (!finalSegmentResultPointsByUlsModel.ContainsKey(cm))
        {
            Logger.WriteLine($"{DateTime.Now:T} *** No results for buckling model -- Name: {cm.Name.ToString(CultureInfo.InvariantCulture)}, Id: "
                             + $"{cm.Id.ToString(CultureInfo.InvariantCulture)}", false);
            return;
        }
        var codeChecker = codeCheckers[cm];
        foreach (var connection in cm.Connections)
        {
            codeChecker.BuildModel(connection.Id, workflowData);
        }
    }
}
