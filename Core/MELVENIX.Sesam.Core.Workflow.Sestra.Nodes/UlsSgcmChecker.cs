/*
 * Runs ultimate-limit-state buckling code checks for one stiffener or girder capacity model, one
 * connection at a time. The constructor picks a stiffener check for SCM1 to SCM4 or a girder check
 * for GCM1 to GCM4, then indexes each connection's stiffener and plates. BuildModel must run for a
 * connection before Check, because Check only reads the models that BuildModel stores in
 * per-connection dictionaries. Building a stiffener model validates the material, the plate count,
 * the section and the beam geometry, and derives eccentricity and section orientation from the
 * on-axis transformations. Check turns the stresses and beam forces at three cross-sections into
 * weighted design loads and evaluates the rule on the model and loads together.
 */
using MELVENIX.Sesam.Core.Sestra.Utilities;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.CodeCheck.Plates.GirderChecks;
using MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.Sif.Json;
using CommonEnums = MELVENIX.Sesam.CodeCheck.Plates.CommonEnums;
using static MELVENIX.Sesam.CodeCheck.Plates.RPC201References;
using static MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.CapacityModelPlateGeometry;
using MELVENIX.Sesam.CodeCheck.Core;
using RPC201References = MELVENIX.Sesam.CodeCheck.Plates.RPC201References;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define;
using System.Globalization;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

/// <summary>
/// Holds at most one of stiffenerCheck or girderCheck, chosen from the capacity model type in the
/// constructor; which one is non-null decides every later branch in BuildModel, Check, RuleCriteria
/// and GetCriteriaAndVariables.
/// </summary>
public class UlsSgcmChecker
{
    /// <summary>
    /// Girder check models keyed by connection ID. BuildModel writes them and Check reads them; a
    /// second BuildModel call for the same ID replaces the earlier entry.
    /// </summary>
    private readonly Dictionary<int, GirderCheckModel> girderCheckModelOnConnectionId = new Dictionary<int, GirderCheckModel>();

    /// <summary>
    /// Stiffener check models keyed by connection ID, filled by BuildModel through the indexer, so
    /// rebuilding a connection overwrites rather than throws.
    /// </summary>
    private readonly Dictionary<int, StiffenerCheckModel> stiffenerCheckModelOnConnectionId = new Dictionary<int, StiffenerCheckModel>();

    /// <summary>
    /// Support type from the buckling directive, or Undefined when there is no directive or it
    /// gives another option; any other value overrides the per-end support types read from the
    /// capacity model.
    /// </summary>
    private readonly StiffenerCheckModel.StiffenerBoundaryConditionOption supportType;

    /// <summary>
    /// Fixed to four-way interpolation and used only to compute the stiffener cross-section offset
    /// in GetStiffenerLoads.
    /// </summary>
    private readonly CommonEnums.BucklingType bucklingType = CommonEnums.BucklingType.FourWayInterpolation;

    /// <summary>
    /// Non-null only for SCM1 to SCM4 capacity models; its presence routes BuildModel and Check to
    /// the stiffener path.
    /// </summary>
    private readonly StiffenerCheck stiffenerCheck;

    /// <summary>
    /// Non-null only for GCM1 to GCM4 capacity models; constructed with the simplified-check flag
    /// taken from the buckling input.
    /// </summary>
    private readonly GirderCheck girderCheck;

    /// <summary>
    /// Source of the capacity model, tolerances, external-to-internal node map, on-axis section
    /// data and transformation matrices used while building models.
    /// </summary>
    private readonly IUlsThisModel model;

    /// <summary>
    /// Supplies the effective-width method stored in each stiffener check model and later passed to
    /// the stress assembler.
    /// </summary>
    private readonly IEffectiveWidthMethodResolver effectiveWidthMethodResolver;

    /// <summary>
    /// Combines the per-cross-section stress lists into the design stresses used for effective
    /// widths and loads.
    /// </summary>
    private readonly IStiffenerStressAssembler stiffenerStressAssembler;

    /// <summary>
    /// Filled once by the constructor; the model builders index it by connection ID, so an ID
    /// absent from the capacity model throws KeyNotFoundException there.
    /// </summary>
    private Dictionary<int, StiffenerAndPlates> stiffenersAndPlatesOnConnectionId;

    /// <summary>
    /// Public entry point that wires in the default effective-width resolver and stress assembler.
    /// </summary>
    public UlsSgcmChecker(IUlsThisModel model, IBucklingCheckInput BucklingCheckInput)
        : this(model, BucklingCheckInput, new EffectiveWidthMethodResolver(), new StiffenerStressAssembler())
    {
    }

    /// <summary>
    /// Allows the resolver and the stress assembler to be replaced, while keeping the same
    /// model-type selection and connection indexing.
    /// </summary>
    internal UlsSgcmChecker(
        IUlsThisModel model,
        IBucklingCheckInput BucklingCheckInput,
        IEffectiveWidthMethodResolver effectiveWidthMethodResolver,
        IStiffenerStressAssembler stiffenerStressAssembler)
    {
        // The directive support type is read here once; every stiffener model built later uses it
        // through GetSupportType(EntSupportType).
        this.supportType = GetSupportType(BucklingCheckInput);
        this.effectiveWidthMethodResolver = effectiveWidthMethodResolver;
        this.stiffenerStressAssembler = stiffenerStressAssembler;
        this.model = model;
        // Any capacity model type outside these eight cases leaves both checks and RuleDefinition
        // null, so the failure shows up later in BuildModel or Check rather than here.
        switch (model.CapacityModel.Type)
        {
            case EntCapacityModelType.SCM1:
            case EntCapacityModelType.SCM2:
            case EntCapacityModelType.SCM3:
            case EntCapacityModelType.SCM4:
                // RuleDefinition and the typed field point to the same check instance.
                RuleDefinition = stiffenerCheck = new StiffenerCheck();
                break;
            case EntCapacityModelType.GCM1:
            case EntCapacityModelType.GCM2:
            case EntCapacityModelType.GCM3:
            case EntCapacityModelType.GCM4:
                // The simplified-check flag is fixed for the lifetime of this checker.
                RuleDefinition = girderCheck = new GirderCheck(simplifiedCheck: BucklingCheckInput.RunSimplifiedCheck);
                break;
        }
        // Counted from the capacity model's connection list at construction time.
        NumberOfConnections = model.CapacityModel.Connections.Count;
        // Indexing runs during construction, so repeated stiffener, plate or connection IDs, or
        // connection entities that refer to unknown IDs, make the constructor throw.
        SetStiffenerAndPlatesOnConnectionId();
    }

    /// <summary>
    /// Returns the internal dictionary itself, so a caller that modifies it changes what the model
    /// builders read afterwards.
    /// </summary>
    public Dictionary<int, StiffenerAndPlates> StiffenersAndPlatesOnConnectionId => stiffenersAndPlatesOnConnectionId;

    /// <summary>
    /// Passes the capacity model of the wrapped model through unchanged.
    /// </summary>
    public EntSGCMn CapacityModel => model.CapacityModel;

    public IRuleDefinition RuleDefinition { get; }

    /// <summary>
    /// Stiffener criteria take precedence; the result is null when neither check was created.
    /// </summary>
    public IEnumerable<ICriterionDefinition>? RuleCriteria
        => stiffenerCheck != null ? stiffenerCheck.Criteria : girderCheck?.Criteria;

    public int NumberOfConnections { get; }

    /// <summary>
    /// Must be called for a connection before Check for that connection. Both branches use
    /// OverwriteReduceThicknessArea, and the builders throw for unsupported subtypes, invalid
    /// materials, a wrong plate count or missing sections.
    /// </summary>
    public void BuildModel(int connectionId, UlsJnlWorkflowData workflowData)
    {
        if (stiffenerCheck != null)
        {
            stiffenerCheckModelOnConnectionId[connectionId] =
                GetStiffenerModelForRuleCheck(connectionId, workflowData, PlateGeometryOptions.OverwriteReduceThicknessArea);
        }
        else if (girderCheck != null)
        {
            girderCheckModelOnConnectionId[connectionId] =
                GetGirderCheckModelForRuleCheck(connectionId, workflowData, PlateGeometryOptions.OverwriteReduceThicknessArea);
        }
        else
        {
            // Reached only when the capacity model type matched neither group in the constructor.
            throw new SesamCoreUlsCapacityModelException(
                "UlsSGCMChecker.Check -- " +
                $"No defined stiffener/girder check model for connection ID = {connectionId.ToString(CultureInfo.InvariantCulture)}." +
                RPC201References.Messages.AbortsCurrentCapacityModelB);
        }
    }

    /// <summary>
    /// Looks up the model stored by BuildModel for the connection, derives loads from the
    /// cross-section stress states and beam forces, and evaluates the selected rule on both.
    /// </summary>
    public RuleCheckResult? Check(
        UlsCompressiveDesignForceComputer compressiveDesignForceComputer,
        Dictionary<ISifIndex, ConstantLinePlaneStressState> crossSectionAverageConstantStresses,
        Dictionary<ISifIndex, List<BeamForceAndResultants>> crossSectionConstantBeamForce,
        int connectionId
    )
    {
        if (stiffenerCheck != null)
        {
            // A missing entry means BuildModel has not been called for this connection ID.
            if (!stiffenerCheckModelOnConnectionId.TryGetValue(connectionId, out var stiffenerCheckModel))
            {
                throw new SesamCoreUlsCapacityModelException(
                    "UlsSGCMChecker.Check -- " +
                    $"The stiffener check model for connection ID = {connectionId.ToString(CultureInfo.InvariantCulture)} could not be found." +
                    RPC201References.Messages.AbortsCurrentCapacityModelB);
            }
            // The stiffener loads are rebuilt on every call, so the same stored model can be
            // checked against many load cases.
            var stiffenerLoads = GetStiffenerLoads(
                stiffenerCheckModel,
                compressiveDesignForceComputer.CompressiveDesignForce,
                crossSectionAverageConstantStresses,
                crossSectionConstantBeamForce,
                PlateGeometryOptions.OverwriteReduceThicknessArea);
            // The evaluation context pairs the stored model with the freshly derived loads.
            return stiffenerCheck.Check(
                new EvaluationContext<StiffenerCheckModel, StiffenerLoads>(
                    stiffenerCheckModel,
                    stiffenerLoads));
        }

        if (girderCheck != null)
        {
            // A missing entry means BuildModel has not been called for this connection ID.
            if (!girderCheckModelOnConnectionId.TryGetValue(connectionId, out var girderCheckModel))
            {
                throw new SesamCoreUlsCapacityModelException(
                    "UlsSGCMChecker.Check -- " +
                    $"The girder check model for connection ID = {connectionId.ToString(CultureInfo.InvariantCulture)} could not be found." +
                    RPC201References.Messages.AbortsCurrentCapacityModelB);
            }
            var girderLoads = GetGirderLoads(
                girderCheckModel,
                compressiveDesignForceComputer.CompressiveDesignForce,
                crossSectionAverageConstantStresses);
            return girderCheck.Check(
                new EvaluationContext<GirderCheckModel, GirderLoads>(
                    girderCheckModel,
                    girderLoads));
        }

        // If neither stiffenerCheck nor girderCheck was built, throw exception
        throw new SesamCoreUlsCapacityModelException(
            "UlsSGCMChecker.Check -- " +
            $"A buckling check was attempted, but a girder (GCM) or stiffener (SCM) capacity model has not been specified." +
            RPC201References.Messages.AbortsCurrentCapacityModelB);
    }

    /// <summary>
    /// Requires exactly three cross-sections. Their order is the enumeration order of
    /// crossSectionAverageConstantStresses, and the 0.2/0.6/0.2 weights and every per-section list
    /// below are matched to that order by index.
    /// </summary>
    private StiffenerLoads GetStiffenerLoads(
        StiffenerCheckModel stiffenerCheckModel,
        UlsCompressiveDesignForce compressiveDesignForce,
        Dictionary<ISifIndex, ConstantLinePlaneStressState> crossSectionAverageConstantStresses,
        Dictionary<ISifIndex, List<BeamForceAndResultants>> crossSectionConstantBeamForce,
        PlateGeometryOptions engineeringPlateGeometryOption = PlateGeometryOptions.OverwriteReduceThicknessArea)
    {
        // Both the weights and the per-section arrays assume three entries, so two or four
        // cross-sections are rejected here rather than weighted incorrectly.
        if (crossSectionAverageConstantStresses.Count != 3)
        {
            throw new SesamCoreUlsCapacityModelException(
                "UlsSGCMChecker.GetStiffenerLoads -- " +
                "Stresses are not computed at three cross-sections." + RPC201References.Messages.AbortsCurrentCapacityModelB);
        }

        var crossSectionWeights = GetTheCrossSectionWeights();

        // The full plate edge area turns each sigmaX into an axial force.
        var capacityModelPlateEdgeArea = stiffenerCheckModel.PlateGeometry.Area;
        // The beam-force dictionary may be empty; then only the plate stress contributes to the
        // axial forces.
        var (NxSdEdge, NxSdPlate, NxSdBeam)
            = ComputeAxialForcesInCrossSections(
                    crossSectionConstantBeamForce,
                    crossSectionAverageConstantStresses,
                    capacityModelPlateEdgeArea
                );

        // The sign conversion happens here, so the assembler receives compression as positive
        // values.
        var (sigmaXArb2Arr, sigmaYArb1Arr, tauArr) = ComputeStressesStiffener(crossSectionAverageConstantStresses);

        // The effective-width method stored in the model decides how the assembler combines the
        // three values into design stresses.
        var designStresses = stiffenerStressAssembler.ComputeDesignStresses(
            sigmaXArb2Arr,
            sigmaYArb1Arr,
            tauArr,
            stiffenerCheckModel.EffectiveWidthMethod);

        var sigmaY1Sd = designStresses.SigmaY1Sd;
        var sigmaY2Sd = designStresses.SigmaY2Sd;
        var tauSd = designStresses.TauSd;
        var sigmaYSd = designStresses.SigmaYSd;

        // The first list returned by ComputeAxialForcesInCrossSections feeds the compressive
        // design force, together with the shear-induced tension-field term.
        var max_NxSd = ComputeCompressiveDesignForce(stiffenerCheckModel, NxSdEdge, tauSd, crossSectionWeights);
        // Converts the design force into the equivalent axial stress array that the
        // effective-width computation consumes.
        var sigmaxSdEq = EquivalentAxialStress(stiffenerCheckModel, max_NxSd);
        // The web shear stress is held at zero both in the effective-width computation and in the
        // returned loads.
        double tauwSd = 0;

        var effectiveWidthResults = EffectivePlateWidthComputer.Compute(
            stiffenerCheckModel, sigmaxSdEq, sigmaYSd, tauSd, tauwSd); // Third param should be SigmaYSd because RFEM does it to be b_y.

        // The Se of the first effective-width result is paired with T1 and the Se of the last with
        // T2, so plate 1 and plate 2 keep their order from the model.
        var engineeringModelPlateGeometry = new EngineeringModelPlateGeometry(
            effectiveWidthResults.First().Se,
            effectiveWidthResults.Last().Se,
            stiffenerCheckModel.PlateGeometry.T1,
            stiffenerCheckModel.PlateGeometry.T2,
            engineeringPlateGeometryOption);

        // Neutral axis offset of the stiffener combined with the effective plate widths; it drives
        // the cross-section offset computed below.
        var zNaAtEffectiveArea = StiffenerLoadsMethods.ComputeNeutralAxisOffsetsForTheCombinedSection(
            engineeringModelPlateGeometry.Se1, engineeringModelPlateGeometry.Se2,
            engineeringModelPlateGeometry.T1, engineeringModelPlateGeometry.T2,
            stiffenerCheckModel);

        // The same offset computed with the full plate widths S1 and S2; the moment computation
        // below uses it.
        var zTltNaWrtNa = StiffenerLoadsMethods.ComputeNeutralAxisOffsetsForTheCombinedSection(
            stiffenerCheckModel.PlateGeometry.S1, stiffenerCheckModel.PlateGeometry.S2,
            stiffenerCheckModel.PlateGeometry.T1, stiffenerCheckModel.PlateGeometry.T2,
            stiffenerCheckModel);

        // The support type comes from the stored check model, whose first-section value already
        // reflects any directive override.
        var stOff = StiffenerLoadsMethods.ComputeCrossSectionDistanceXyzStar(
            StiffenerCheckModel.GetSupportType(stiffenerCheckModel), bucklingType,
            zNaAtEffectiveArea);

        // In the buckling we need the bending stresses/moments in the plate NA
        var (mstPlate1ActOtherSide, mstPlate1Act, mstPlate2Act, mstPlate2ActOtherSide)
            = StiffenerLoadsMethods.ComputeMomentsAboutNeutralAxis(
                stiffenerCheckModel,
                crossSectionAverageConstantStresses,
                crossSectionConstantBeamForce,
                zTltNaWrtNa,
                stiffenerCheckModel.EngineeringTransformationEccentricityAndSectionOrientation
                .Transformation);

        // The lists are copied to arrays, so the loads object does not share the lists built
        // during this call.
        return StiffenerLoadsFactory.Create(
            engineeringModelPlateGeometry,
            max_NxSd,
            sigmaxSdEq,
            sigmaYSd,
            sigmaY1Sd,
            sigmaY2Sd,
            tauSd,
            tauwSd,
            stiffenerCheckModel.StaticPressuresLoads.PDir,
            zTltNaWrtNa,
            zNaAtEffectiveArea,
            stOff,
            NxSdEdge.ToArray(),
            NxSdPlate.ToArray(),
            NxSdBeam.ToArray(),
            mstPlate1ActOtherSide.ToArray(),
            mstPlate1Act.ToArray(),
            mstPlate2Act.ToArray(),
            mstPlate2ActOtherSide.ToArray(),
            sigmaXArb2Arr.ToArray(),
            sigmaYArb1Arr.ToArray(),
            tauArr.ToArray()
        );
    }

    /// <summary>
    /// Flattens the variable definitions of every criterion into one list; when neither check
    /// exists RuleCriteria is null and the foreach throws NullReferenceException.
    /// </summary>
    public IEnumerable<(ICriterionDefinition Criteria, VariableDefinition VariableDefinition)> GetCriteriaAndVariables()
    {
        var criteriaAndVariables = new List<(ICriterionDefinition, VariableDefinition)>();
        foreach (var criterion in RuleCriteria)
        {
            var variableDefinitions = criterion.GetVariableDefinitions();
            criteriaAndVariables.AddRange(variableDefinitions);
        }
        return criteriaAndVariables;
    }

    /// <summary>
    /// The weights sum to 1, so a uniform value passes through unchanged, e.g. 0.2·5 + 0.6·5 +
    /// 0.2·5 = 5. They weight both the compressive design force and the stiffener eccentricity.
    /// </summary>
    private static double[] GetTheCrossSectionWeights()
    {
        // 3 weights between 0 and 1 (0.2, 0.6, 0.2), should be put in a profile if useful
        return [0.2, 0.6, 0.2];
    }

    /// <summary>
    /// Wraps the library result in an array for the effective-width computation and the loads
    /// factory.
    /// </summary>
    private static double[] EquivalentAxialStress(StiffenerCheckModel stiffenerCheckModel, double NxSd)
    {
        var sigmaxSdEquiv = StiffenerStresses.EquivalentAxialStress(
            stiffenerCheckModel,
            NxSd);
        return sigmaxSdEquiv.ToArray();
    }

    /// <param name="axialForces">axial forces at the three cross-sections</param>
    /// <param name="crossSectionWeights">weights for the three cross-sections</param>
    /// <returns>The maximum compressive design force</returns>
    private static double ComputeCompressiveDesignForce(
        StiffenerCheckModel stiffenerCheckModel,
        List<double> axialForces,
        double tauSd,
        double[] crossSectionWeights)
    {
        // Starts from the magnitude of the tension-field force caused by shear, then adds only
        // positive cross-section forces, each scaled by its weight. Example: forces 100, 200, -50
        // and a shear term of 10 give 10 + 0.2·100 + 0.6·200 = 150.
        double NxSdMax = Math.Abs(StiffenerStresses.GetTautfInducedForce(
            stiffenerCheckModel,
            tauSd,
            stiffenerCheckModel.TensionField));

        // Weights are matched by position, so the force list cannot be longer than the weights
        // array; the three-section check in GetStiffenerLoads keeps this true.
        var it = 0;
        foreach (var NxSd in axialForces)
        {
            // Non-positive forces are skipped, so a fully tensile stiffener ends with only the
            // shear-induced term.
            if (NxSd > 0.0)
            {
                NxSdMax += NxSd * crossSectionWeights[it];
            }
            ++it;
        }

        return NxSdMax;
    }

    /// <summary>
    /// Splits each cross-section's stress state into sigmaX, sigmaY and shear lists in the
    /// dictionary's enumeration order, reading StressesReal[0], [1] and [2] as those three
    /// components.
    /// </summary>
    private static (List<double> sigmaXArb2Arr, List<double> sigmaYArb1Arr, List<double> tauArr) ComputeStressesStiffener(
        Dictionary<ISifIndex, ConstantLinePlaneStressState> crossSectionAverageConstantStresses)
    {
        var sigmaXArb2Arr = new List<double>();
        var sigmaYArb1Arr = new List<double>();
        var tauArr = new List<double>();
        foreach (var kvp in crossSectionAverageConstantStresses)
        {
            // SigmaX and sigmaY are negated, so a stress of -120 is stored as 120; shear keeps
            // only its magnitude, so its sign plays no part downstream.
            sigmaXArb2Arr.Add(-kvp.Value.StressesReal[0]);
            sigmaYArb1Arr.Add(-kvp.Value.StressesReal[1]);
            tauArr.Add(Math.Abs(kvp.Value.StressesReal[2]));
        }
        return (sigmaXArb2Arr, sigmaYArb1Arr, tauArr);
    }

    /// <summary>
    /// Collects sigmaX per cross-section and, when beam forces exist, the beam force for the same
    /// key, then passes the plain lists to the arithmetic kernel.
    /// </summary>
    private static (List<double> NxSdEdge, List<double> NxSdPlate, List<double> NxSdBeam)
        ComputeAxialForcesInCrossSections(
                Dictionary<ISifIndex, List<BeamForceAndResultants>> crossSectionConstantBeamForce,
                Dictionary<ISifIndex, ConstantLinePlaneStressState> crossSectionAverageConstantStresses,
                double capacityModelPlateEdgeArea)
    {
        // Collect primitives into plain arrays so the math kernel (below) is
        // testable without constructing real ISifIndex / ConstantLinePlaneStressState /
        // BeamForceAndResultants instances.
        var plateStresses = new List<double>();
        var beamAxialForces = new List<double>();
        foreach (var kvp in crossSectionAverageConstantStresses)
        {
            plateStresses.Add(kvp.Value.StressesReal[0]);
            // When the beam-force dictionary is not empty it must contain every stress key, or the
            // indexer throws KeyNotFoundException; only ForcesReal[0] of the first entry in each
            // list is used.
            if (crossSectionConstantBeamForce.Count > 0)
            {
                beamAxialForces.Add(crossSectionConstantBeamForce[kvp.Key]
                    .First().ForcesReal[0]);
            }
        }

        return ComputeAxialForcesFromPrimitives(plateStresses, beamAxialForces, capacityModelPlateEdgeArea);
    }

    /// <summary>
    /// Pure arithmetic kernel:
    /// NxSdEdge = -stress · capacityModelPlateEdgeArea (negated sigmaX times plate area),
    /// NxSdPlate = -beamAxialForce,
    /// NxSdBeam = NxSdEdge + NxSdPlate.
    /// </summary>
    internal static (List<double> NxSdEdge, List<double> NxSdPlate, List<double> NxSdBeam)
        ComputeAxialForcesFromPrimitives(
            IReadOnlyList<double> plateStresses,
            IReadOnlyList<double> beamAxialForces,
            double capacityModelPlateEdgeArea)
    {
        // Decided once for all sections; when beam forces are present the list must hold at least
        // as many entries as plateStresses.
        bool hasBeamForces = beamAxialForces.Count > 0;

        var NxSdBeam = new List<double>(plateStresses.Count);
        var NxSdEdge = new List<double>(plateStresses.Count);
        var NxSdPlate = new List<double>(plateStresses.Count);

        // Example: stress -50 with area 0.01 gives 0.5, a beam force of -20 gives 20, and the
        // summed entry is 20.5; with no beam forces the entries are 0.5, 0.0 and 0.5.
        for (var i = 0; i < plateStresses.Count; i++)
        {
            // This is the axial force in the edge member
            var edgeForce = -plateStresses[i] * capacityModelPlateEdgeArea;
            NxSdEdge.Add(edgeForce);

            if (hasBeamForces)
            {
                // This is the axial force in the plate member
                var plateForce = -beamAxialForces[i];
                NxSdPlate.Add(plateForce);
                // At each cross-section the sum of edge+plate forces is the beam force
                NxSdBeam.Add(edgeForce + plateForce);
            }
            else
            {
                // This is the axial force in the plate member
                NxSdPlate.Add(0.0);
                NxSdBeam.Add(edgeForce);
            }
        }

        return (NxSdBeam, NxSdEdge, NxSdPlate);
    }

    private GirderLoads GetGirderLoads(GirderCheckModel girderCheckModel,
        UlsCompressiveDesignForce compressiveDesignForce,
        Dictionary<ISifIndex, ConstantLinePlaneStressState> crossSectionAverageConstantStresses)
    {
        throw new NotImplementedException("UlsSGCMChecker.GetGirderLoads: Not implemented.");

    }

    /// <summary>
    /// Maps each connection ID to its single stiffener and its plates by resolving the entity IDs
    /// listed on the connection against the model's stiffeners and plates.
    /// </summary>
    private void SetStiffenerAndPlatesOnConnectionId()
    {
        var capacityModel = model.CapacityModel;
        var stiffenerIds = new Dictionary<int, EntStiffener>();
        var plateIds = new Dictionary<int, EntPlate>();
        // Dictionary.Add throws ArgumentException on a repeated ID, so stiffener IDs and plate IDs
        // must each be unique within the capacity model.
        foreach (var stiffener in capacityModel.Stiffeners)
        {
            stiffenerIds.Add(stiffener.Id, stiffener);
        }
        foreach (var plate in capacityModel.Plates)
        {
            plateIds.Add(plate.Id, plate);
        }

        stiffenersAndPlatesOnConnectionId = [];
        foreach (var connection in capacityModel.Connections)
        {
            var stiffenerAndPlates = new StiffenerAndPlates();
            // Zip pairs each entity ID with its type by position and stops at the shorter list, so
            // unmatched trailing entries are dropped.
            foreach (var entity in connection.Entities.Zip(
                connection.EntityTypes,
                (n, w) => new { id = n, type = w }))
            {
                // Entity types other than plate and stiffener are ignored, and an unknown plate or
                // stiffener ID throws KeyNotFoundException.
                if (entity.type == EntEntityType.Plate)
                {
                    stiffenerAndPlates.Plates.Add(plateIds[entity.id]);
                }
                else if (entity.type == EntEntityType.Stiffener)
                {
                    // A connection with several stiffeners keeps only the last one it lists.
                    stiffenerAndPlates.Stiffener = stiffenerIds[entity.id];
                }
            }
            // A repeated connection ID throws ArgumentException.
            stiffenersAndPlatesOnConnectionId.Add(connection.Id, stiffenerAndPlates);
        }
    }

    /// <summary>
    /// Validates one connection and assembles its stiffener check model: stiffener function, plate
    /// count, material and gamma_M, lengths, section, pressure, beam segment data, eccentricity and
    /// support types.
    /// </summary>
    private StiffenerCheckModel GetStiffenerModelForRuleCheck(
        int connectionKey,
        UlsJnlWorkflowData workflowData,
        PlateGeometryOptions engineeringPlateGeometryOption = PlateGeometryOptions.OverwriteReduceThicknessArea
    )
    {
        // A connection ID not present in the capacity model throws KeyNotFoundException here.
        StiffenerAndPlates stiffenerAndPlates = stiffenersAndPlatesOnConnectionId[connectionKey];

        // Girders on the connection are rejected here; they are built by
        // GetGirderCheckModelForRuleCheck instead.
        if (stiffenerAndPlates.Stiffener.StiffenerFunction != EntStiffenerFunction.Stiffener)
        {
            throw new SesamCoreUlsCapacityModelException("UlsSGCMChecker.GetStiffenerModelForRuleCheck -- " +
                "The stiffener is not specified as a EntStiffenerFunction.Stiffener." +
                RPC201References.Messages.AbortsCurrentCapacityModelB);
        }

        var stiffener = stiffenerAndPlates.Stiffener;
        var plates = stiffenerAndPlates.Plates;

        // Exactly two plates are needed, because the first and last plate supply the two widths,
        // thicknesses and pressures.
        if (plates.Count != 2)
        {
            throw new SesamCoreUlsCapacityModelException("UlsSGCMChecker.GetStiffenerModelForRuleCheck -- " +
                $"The stiffener does not have two plates." +
                RPC201References.Messages.AbortsCurrentCapacityModelB);
        }

        // The trace text is appended to the entity reference, so results and messages identify the
        // stiffener and both plates by name and ID.
        var traceInfo = string.Empty;
        traceInfo += ", ";
        traceInfo += "Stiffener (Name/Id): (" + stiffener.Name + " / " + stiffener.Id + "), ";
        traceInfo += "Plate 1 (Name/Id): (" + plates.First().Name + " / " + plates.First().Id + "), ";
        traceInfo += "Plate 2 (Name/Id): (" + plates.Last().Name + " / " + plates.Last().Id + ")";

        // Only SCM2 and SCM4 build a model; SCM1 and SCM3 reach the default branch and throw,
        // although the constructor created a stiffener check for them.
        switch (model.CapacityModel.Type)
        {
            case EntCapacityModelType.SCM2:
            case EntCapacityModelType.SCM4:
                var material = GetMaterialForStiffenerModel(stiffenerAndPlates);
                var effectiveWidthMethod = effectiveWidthMethodResolver.Resolve(workflowData);

                // A material-factor directive in the workflow data takes precedence over the
                // material's own gamma_M.
                double materialFactor = workflowData.MaterialFactorDirectiveIsAssigned
                    ? workflowData.MaterialFactor.Gamma
                    : material.GammaM;
                // Zero is rejected as well as negative values.
                if (materialFactor <= 0)
                {
                    Logger.LogError("The material factor 'gamma_M' is not positive.");
                    throw new SesamCoreUlsCapacityModelException("UlsSGCMChecker.GetMaterialForStiffenerModel. -- " +
                        "The material factor 'gamma_M' is not positive." + RPC201References.Messages.AbortsCurrentCapacityModelB);
                }

                var recToolMaterial = new CodeCheck.Plates.Material(
                    eModulus: material.E,
                    gModulus: material.G,
                    fy: material.fy,
                    gammaM: materialFactor,
                    poissonRatio: material.PoissonRatio);

                // The connection length becomes the stiffener length; the plates are only compared
                // against it, which at most gives a warning.
                var stiffenerLength = UlsSgcmGeometry.GetConnectionLength(model, connectionKey);
                UlsSgcmGeometry.WarnIfPlateLengthsDiffer(stiffenerAndPlates, stiffenerLength, connectionKey);

                // The panel width of the capacity model serves as the girder length.
                var girderLength = UlsSgcmGeometry.GetPanelWidth(model.CapacityModel);

                // Picks the section whose ID matches the first connected section of the first
                // stiffener section. First throws InvalidOperationException on an empty list, and
                // Find returns null when no section matches.
                var section = stiffenerAndPlates.Stiffener.Sections.Find(x =>
                    x.SectionId == stiffenerAndPlates.Stiffener.StiffenerSections.First().ConnectedSections.First().SectionId);

                var PDir1 = plates.First().PDir;
                var PDir2 = plates.Last().PDir;
                // The static pressure is the mean of the two plate pressures, e.g. 10 and 20 give
                // 15.
                var const_pressure = 0.5 * (PDir1 + PDir2);
                var staticPressuresLoads = new CapacityModelPressuresLoads(const_pressure);

                if (section != null)
                {
                    var ent_sgcm_id = model.CapacityModel.Id.ToString(CultureInfo.InvariantCulture).Trim();
                    var ent_sgcm_name = model.CapacityModel.Name.ToString(CultureInfo.InvariantCulture).Trim();
                    // Segment information is built first because the eccentricity step reads its
                    // transformation matrices and beam flags.
                    var beamSegmentAndTransformationInformation = this.GetBeamSegmentAndTransformationInformation(ent_sgcm_id, ent_sgcm_name, connectionKey);
                    var eccentricityAndOrientation = this.GetEccentricityAndOrientation(connectionKey, beamSegmentAndTransformationInformation);
                    var transformationEccentricityAndOrientation = StiffenerCheckModelMethods.GetTransformationEccentricityAndOrientation(
                        connectionKey, eccentricityAndOrientation);

                    // Support types are resolved per end, but a directive value replaces both
                    // ends.
                    var stiffenerCheckModel = new StiffenerCheckModel()
                    {
                        CapacityModelId = ent_sgcm_id,
                        CapacityModelName = ent_sgcm_name,
                        EntityReference = "Connection Id = ".ToString(CultureInfo.InvariantCulture) + connectionKey.ToString(CultureInfo.InvariantCulture) + traceInfo.ToString(CultureInfo.InvariantCulture),
                        Material = recToolMaterial,
                        StiffenerLength = stiffenerLength,
                        GirderLength = girderLength,
                        PlateGeometry = new CapacityModelPlateGeometry(
                            plates.First().Geometry.Width,
                            plates.Last().Geometry.Width,
                            plates.First().Geometry.Thickness,
                            plates.Last().Geometry.Thickness,
                            engineeringPlateGeometryOption
                        ),
                        WebShearCorrection = StiffenerCheckModel.WebShearCorrectionOption.On,
                        StaticPressuresLoads = staticPressuresLoads,
                        Section = section.SectionParameters,
                        GeneralSection = section.SectionGeneral,
                        BeamSegmentAndTransformationInformation = beamSegmentAndTransformationInformation,
                        EngineeringTransformationEccentricityAndSectionOrientation = transformationEccentricityAndOrientation,
                        SectionType = section.SectionType,
                        FirstCrossSectionSupportType = GetSupportType(stiffenerAndPlates.Stiffener.SupportAtFirstCrossSection),
                        ThirdCrossSectionSupportType = GetSupportType(stiffenerAndPlates.Stiffener.SupportAtSecondCrossSection),
                        TensionField = StiffenerCheckModel.TensionFieldOption.NoTensionField, // Not yet supported in SCM2/SCM4
                        OptimizeZStar = StiffenerCheckModel.OptimizeZStarOption.Off,
                        EffectiveWidthMethod = effectiveWidthMethod,
                    };

                    return stiffenerCheckModel;
                }
                else
                {
                    // Reached when no section of the stiffener matches the referenced section ID.
                    var logText = $"The buckling capacity model {model.CapacityModel.Name} of type {model.CapacityModel.Type}, does not have any section defined for the stiffener(s).";
                    Logger.LogError(logText.ToString(CultureInfo.InvariantCulture));
                    throw new SesamCoreUlsCapacityModelException("UlsSGCMChecker.GetStiffenerModelForRuleCheck. -- " +
                        logText.ToString(CultureInfo.InvariantCulture) + RPC201References.Messages.AbortsCurrentCapacityModelB);
                }
            default:
                // SCM1 and SCM3 capacity models end here.
                var logText2 = $"The buckling capacity model {model.CapacityModel.Name} is of type {model.CapacityModel.Type}, " +
                    "which is unsupported. Supported stiffener types are SCM2 and SCM4.";
                Logger.LogError(logText2.ToString(CultureInfo.InvariantCulture));
                throw new SesamCoreUlsCapacityModelException("UlsSGCMChecker.GetStiffenerModelForRuleCheck. -- " +
                    logText2.ToString(CultureInfo.InvariantCulture) + RPC201References.Messages.AbortsCurrentCapacityModelB);
        }
    }

    /// <summary>
    /// Uses the first plate's material as the reference. Every plate and the stiffener must match
    /// it within 1 % on E, G, f_y, gamma_M and Poisson ratio, and then the reference values are
    /// range-checked.
    /// </summary>
    private static Material GetMaterialForStiffenerModel(
        StiffenerAndPlates stiffenerAndPlates)
    {
        var firstMaterial = stiffenerAndPlates.Plates.First().Material;

        // The loop includes the first plate, which matches itself by reference.
        foreach (var plate in stiffenerAndPlates.Plates)
        {
            var thisMaterial = plate.Material;
            if (!AreMaterialEqual(
                firstMaterial,
                thisMaterial,
                tolerance: 0.01))
            {
                Logger.LogError("The material properties of the stiffener and the plates are not equal.");
                throw new SesamCoreUlsCapacityModelException("UlsSGCMChecker.GetMaterialForStiffenerModel. -- " +
                    "The material properties of the stiffener and the plates are not equal." + RPC201References.Messages.AbortsCurrentCapacityModelB);
            }
        }
        // A null stiffener material fails this comparison and raises the same error as a mismatch.
        if (!AreMaterialEqual(
            firstMaterial,
            stiffenerAndPlates.Stiffener.Material,
            tolerance: 0.01))
        {
            Logger.LogError("The material properties of the stiffener and the plates are not equal.");
            throw new SesamCoreUlsCapacityModelException("UlsSGCMChecker.GetMaterialForStiffenerModel. -- " +
                    "The material properties of the stiffener and the plates are not equal." + RPC201References.Messages.AbortsCurrentCapacityModelB);
        }
        // Minimum value set in spesi.uls definition of MAT.
        if (firstMaterial.fy <= 0)
        {
            Logger.LogError("The yield stress 'f_y' of the material is not positive.");
            throw new SesamCoreUlsCapacityModelException("UlsSGCMChecker.GetMaterialForStiffenerModel. -- " +
                    "The yield stress 'f_y' of the material is not positive." + RPC201References.Messages.AbortsCurrentCapacityModelB);
        }
        // Minimum value set in spesi.uls definition of MAT.
        if (firstMaterial.E <= 0)
        {
            Logger.LogError("The elasticity modulus 'E' of the material is not positive.");
            throw new SesamCoreUlsCapacityModelException("UlsSGCMChecker.GetMaterialForStiffenerModel. -- " +
                    "The elasticity modulus 'E' of the material is not positive." + RPC201References.Messages.AbortsCurrentCapacityModelB);
        }
        // Minimum value set in spesi.uls definition of MAT.
        if (firstMaterial.G <= 0)
        {
            Logger.LogError("The shear modulus 'G' of the material is not positive.");
            throw new SesamCoreUlsCapacityModelException("UlsSGCMChecker.GetMaterialForStiffenerModel. -- " +
                    "The shear modulus 'G' of the material is not positive." + RPC201References.Messages.AbortsCurrentCapacityModelB);
        }
        // A Poisson ratio of exactly zero is accepted; only negative values are rejected.
        if (firstMaterial.PoissonRatio < 0)
        {
            Logger.LogError("The Poisson ratio of the material is negative.");
            throw new SesamCoreUlsCapacityModelException("UlsSGCMChecker.GetMaterialForStiffenerModel. -- " +
                   "The Poisson ratio of the material is negative." + RPC201References.Messages.AbortsCurrentCapacityModelB);
        }
        // The returned material supplies E, G, f_y and Poisson ratio; gamma_M may still be
        // replaced by the directive.
        return firstMaterial;
    }

    /// <summary>
    /// Two nulls count as equal through ReferenceEquals; exactly one null counts as different.
    /// </summary>
    private static bool AreMaterialEqual(Material? thisOne, Material? other, double tolerance = 0.01)
    {
        if (ReferenceEquals(thisOne, other))
        {
            return true;
        }
        if (thisOne is null || other is null)
        {
            return false;
        }

        bool elasticEqual = CompareMaterialParameter(thisOne.E, other.E, tolerance);
        bool shearEqual = CompareMaterialParameter(thisOne.G, other.G, tolerance);
        bool fyEqual = CompareMaterialParameter(thisOne.fy, other.fy, tolerance);
        bool gammaEqual = CompareMaterialParameter(thisOne.GammaM, other.GammaM, tolerance);
        bool poissonEqual = CompareMaterialParameter(thisOne.PoissonRatio, other.PoissonRatio, tolerance);

        return elasticEqual && shearEqual && fyEqual
        && gammaEqual && poissonEqual;
    }

    /// <summary>
    /// Relative comparison scaled by the larger magnitude, with zero handled separately to avoid
    /// dividing by zero.
    /// </summary>
    private static bool CompareMaterialParameter(
        double a,
        double b,
        double tolerance)
    {
        // double.Epsilon is the smallest positive double, so only zero and subnormal values count
        // as zero here.
        if (Math.Abs(a) < double.Epsilon && Math.Abs(b) < double.Epsilon)
        {
            return true;
        }
        if (Math.Abs(a) < double.Epsilon || Math.Abs(b) < double.Epsilon)
        {
            return false;
        }

        // Example: E of 210000 against 211000 gives 1000/211000 ≈ 0.0047, which is within 0.01;
        // 210000 against 214000 gives about 0.0187 and fails.
        return Math.Abs(a - b) / Math.Max(Math.Abs(a), Math.Abs(b)) <= tolerance;
    }

    /// <summary>
    /// For SCM2, averages the transformed stiffener eccentricities with the cross-section weights
    /// and builds a local system from the common section orientation; SCM4 gets zero eccentricity
    /// and global axes.
    /// </summary>
    private EccentricityAndOrientation GetEccentricityAndOrientation(
        int connectionKey,
        List<StiffenerModelSegmentInformation> beamSegmentAndTransformationInformation)
    {
        // Ten times the model tolerance is used for the parallelism test of the orientations.
        var dblTol = model.Tolerances.Tolerance * 10;

        if (model.CapacityModel.Type == EntCapacityModelType.SCM2)
        {
            var transformedEccentricityAndOrientationInZ
                = GetTransformedEccentricityAndOrientationInZ(
                    beamSegmentAndTransformationInformation,
                    stiffenersAndPlatesOnConnectionId[connectionKey].Stiffener.StiffenerSections);

            // At least three entries are required, because index 1 is taken as the reference and
            // the three weights are applied by index.
            if (transformedEccentricityAndOrientationInZ.Count < 3)
            {
                var logText1 = "No eccentricity and orientation data found for the stiffener, the capacity model type is: " +
                    model.CapacityModel.Type.ToString();
                Logger.LogError(logText1);
                throw new SesamCoreUlsCapacityModelException("UlsSGCMChecker.GetEccentricityAndOrientation. -- " +
                    logText1 + RPC201References.Messages.AbortsCurrentCapacityModelB);
            }

            var weights = GetTheCrossSectionWeights();
            // The middle cross-section's orientation is the reference that every other entry is
            // compared with.
            double[] sectionOrientation = transformedEccentricityAndOrientationInZ[1].orientation;
            double[] tsectionCoordinates = new double[3];
            foreach (var item in transformedEccentricityAndOrientationInZ)
            {
                // The scalar product with the reference must lie within dblTol of 1, so a reversed
                // or tilted orientation aborts the model.
                if (Math.Abs(1 - MatVecOps.ScalarProduct(sectionOrientation, item.orientation)) > dblTol)
                {
                    var logText2 = "The orientation vectors of the stiffener sections are not parallel within the tolerance = " +
                    dblTol.ToString(CultureInfo.InvariantCulture);
                    Logger.LogError(logText2);
                    throw new SesamCoreUlsCapacityModelException("UlsSGCMChecker.GetEccentricityAndOrientation. -- " +
                        logText2 + RPC201References.Messages.AbortsCurrentCapacityModelB);
                }
                // IndexOf gives the entry's position to pick its weight; z offsets 0.1, 0.2 and
                // 0.3 give 0.02 + 0.12 + 0.06 = 0.20.
                var idx = transformedEccentricityAndOrientationInZ.IndexOf(item);
                tsectionCoordinates[0] += item.position[0] * weights[idx];
                tsectionCoordinates[1] += item.position[1] * weights[idx];
                tsectionCoordinates[2] += item.position[2] * weights[idx];
            }

            // Only an exactly zero weighted z offset logs this message; the model is still built.
            if (Math.Abs(tsectionCoordinates[2]) <= 0.0)
            {
                Logger.LogInfo($"{DateTime.Now:T}" +
                    $" For connection = {connectionKey.ToString(CultureInfo.InvariantCulture)}, " +
                    "Non-standard eccentricity of stiffener, the offset is zero.");
            }

            // Stiffener along y-axis (column axis along x-axis).
            var transY = new double[] { 1, 0, 0 };
            // The middle segment's beam flags decide the axis direction and are stored on the
            // orientation.
            var hasBeamOnAxis = beamSegmentAndTransformationInformation[1].HasBeamOnAxis;
            var beamAligned = beamSegmentAndTransformationInformation[1].BeamIsOnAxisAligned;
            // When the beam is not aligned with the axis, the first axis is reversed so it follows
            // the beam.
            if (!beamAligned)
            {
                // Change direction of stiffener such that "x-direction" become "-x".
                transY[0] = -1;
            }

            var transYPoint = new Point(-1, transY[0], transY[1], transY[2], Point.PointType.Any);
            var orPoint = new Point(-3, sectionOrientation[0], sectionOrientation[1], sectionOrientation[2], Point.PointType.Any);
            // The axes are transY, orientation × transY and the orientation itself, each
            // normalised before use.
            var transZCp = PointAlgorithms.CrossProduct(orPoint, transYPoint);
            var transformation = new ColumnOrientation(
                PointAlgorithms.Normalize(transYPoint),
                PointAlgorithms.Normalize(transZCp),
                PointAlgorithms.Normalize(orPoint),
                hasBeamOnAxis, beamAligned,
                CommonEnums.LocalSystemType.Reference);

            return new EccentricityAndOrientation(
                tsectionCoordinates,
                transformation,
                CommonEnums.LocalSystemType.Reference);
        }
        else if (model.CapacityModel.Type == EntCapacityModelType.SCM4)
        {
            // SCM4 uses zero eccentricity, the global x, y and z axes and no beam on the axis.
            return new EccentricityAndOrientation(
                new double[3],
                new ColumnOrientation(
                    new Point(-1, 1, 0, 0, Point.PointType.Any),
                    new Point(-2, 0, 1, 0, Point.PointType.Any),
                    new Point(-3, 0, 0, 1, Point.PointType.Any),
                    false,
                    false,
                    CommonEnums.LocalSystemType.Reference),
                CommonEnums.LocalSystemType.Reference);
        }
        else
        {
            // Reached for stiffener types other than SCM2 and SCM4.
            var logText = "It was impossible to build eccentricity and orientation data for the stiffener, the capacity model type is: " +
                    model.CapacityModel.Type.ToString();
            Logger.LogError(logText);
            throw new SesamCoreUlsCapacityModelException("UlsSGCMChecker.GetEccentricityAndOrientation. -- " +
                logText + RPC201References.Messages.AbortsCurrentCapacityModelB);
        }
    }

    /// <summary>
    /// Transforms the eccentricity and orientation of each stiffener section into the local system
    /// of its segment, keeping segment order and then section order; GetEccentricityAndOrientation
    /// relies on that order.
    /// </summary>
    private List<(double[] position, double[] orientation)> GetTransformedEccentricityAndOrientationInZ(
        List<StiffenerModelSegmentInformation> beamSegmentAndTransformationInformation,
        List<EntPlateConnection> stiffenerSections)
    {
        // Translates each stiffener section's external connection node into the internal node
        // compared below.
        var externalInternalNodeMap = model.ExternalInternalNodeMap;

        var result = new List<(double[] position, double[] orientation)>();
        foreach (var segment in beamSegmentAndTransformationInformation)
        {
            var onAxisTransformationNode = segment.OnAxisTransformationNode;
            var trafoMatrix = segment.OnAxisTransformation;

            // Keeps only the stiffener sections whose node maps to this segment's on-axis
            // transformation node; a node missing from the map throws KeyNotFoundException.
            foreach (var stiffenerSection in stiffenerSections.Select(
                stiffenerSection => new { stiffenerSection, node = externalInternalNodeMap[stiffenerSection.ConnectionNodeId] })
                .Where(a => a.node == onAxisTransformationNode)
                .Select(a => a.stiffenerSection))
            {
                // Exactly one connected section is required, so a section with zero or several
                // beams aborts the model.
                if (stiffenerSection.ConnectedSections.Count == 1)
                {
                    var eccentricity = stiffenerSection.ConnectedSections.First().Eccentricity;
                    var orientation = stiffenerSection.ConnectedSections.First().Orientation;

                    // At ALL times, this is how the eccentricity and section orientation in TttLocalSystemType.Temp.
                    // (Verified against RFEM5-version 5.30.71.59 in September 2025)
                    var tsectionCoordinates
                        = MatVecOps.MatrixVectorMultiply(3, trafoMatrix, [eccentricity.X, eccentricity.Y, eccentricity.Z], 0);
                    // The same 3×3 matrix that moved the eccentricity is applied to the
                    // orientation vector.
                    var torientation
                        = MatVecOps.MatrixVectorMultiply(3, trafoMatrix, [orientation.X, orientation.Y, orientation.Z], 0);

                    // Each kept section adds one position and orientation pair.
                    result.Add((tsectionCoordinates, torientation));
                }
                else
                {
                    Logger.LogError("The stiffener is not a beam, or there are multiple beams defined for the stiffener.");
                    throw new SesamCoreUlsCapacityModelException("UlsSGCMChecker.GetEccentricityAndOrientation. -- " +
                        "The stiffener is not a beam, or there are multiple beams defined for the stiffener." + RPC201References.Messages.AbortsCurrentCapacityModelB);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Builds one segment record per on-axis section entry of the connection, holding its node,
    /// beam flags, normalised axis direction and transformation matrix, then checks that the
    /// records agree.
    /// </summary>
    private List<StiffenerModelSegmentInformation> GetBeamSegmentAndTransformationInformation(
        string capacityModelId,
        string capacityModelName,
        int connectionKey)
    {
        // Get information about beam on axis, transformation etc.
        var result = new List<StiffenerModelSegmentInformation>();

        // Both lookups throw KeyNotFoundException for a connection without on-axis data.
        var onAxisSectionInformation = model.ConnectionOnAxisSectionInformation[connectionKey];
        var onAxisInformationList = model.ConnectionNodeDistances[connectionKey];
        foreach (var kvp in onAxisSectionInformation)
        {
            var onAxisTransformationNode = kvp.Value.OnAxisTransformationNode;
            // The transformation matrix is fetched per on-axis node and stored on the segment
            // record.
            var trafoMatrix = model.GetOnAxisTransformation(connectionKey, onAxisTransformationNode);

            // The break keeps only the first distance entry that matches the node, so at most one
            // record is added per on-axis section.
            foreach (var info in onAxisInformationList.Where(info => info.OnAxisNodeId == onAxisTransformationNode))
            {
                // The direction is the segment axis, reversed when a beam lies on the axis but is
                // not aligned with it, then normalised; without a beam the axis is kept as given.
                var direction = info.HasBeamOnAxis
                    ? PointAlgorithms.Normalize(info.BeamIsOnAxisAligned
                        ? new Point(
                            info.SegmentAxisDirection.Id,
                            info.SegmentAxisDirection.X,
                            info.SegmentAxisDirection.Y,
                            info.SegmentAxisDirection.Z,
                            Point.PointType.Any)
                        : new Point(
                            info.SegmentAxisDirection.Id,
                            -info.SegmentAxisDirection.X,
                            -info.SegmentAxisDirection.Y,
                            -info.SegmentAxisDirection.Z,
                            Point.PointType.Any))
                    : PointAlgorithms.Normalize(new Point(
                            info.SegmentAxisDirection.Id,
                            info.SegmentAxisDirection.X,
                            info.SegmentAxisDirection.Y,
                            info.SegmentAxisDirection.Z,
                            Point.PointType.Any));
                result.Add(new StiffenerModelSegmentInformation(
                         onAxisTransformationNode,
                         info.HasBeamOnAxis,
                         direction,
                         info.BeamIsOnAxisAligned,
                         trafoMatrix));
                break;
            }
        }

        // SCM4 only needs the flags to agree; other types also need a beam on every segment and a
        // single cross-section.
        if (model.CapacityModel.Type == EntCapacityModelType.SCM4)
        {
            CheckBeamSegmentAndTransformationInformationForSCM4(
                capacityModelId, capacityModelName, connectionKey,
                onAxisInformationList,
                result);
        }
        else
        {
            CheckBeamSegmentAndTransformationInformation(
                capacityModelId, capacityModelName, connectionKey,
                onAxisInformationList,
                result);
        }
        return result;
    }

    /// <summary>
    /// An empty list makes First throw InvalidOperationException.
    /// </summary>
    private void CheckBeamSegmentAndTransformationInformationForSCM4(
        string capacityModelId,
        string capacityModelName,
        int connectionKey,
        List<OnAxisInformation> onAxisInformationList,
        List<StiffenerModelSegmentInformation> list)
    {
        // Check that all stiffener segments have the same direction
        var hasBeamOnAxis = list.First().HasBeamOnAxis;
        var beamIsOnAxisAligned = list.First().BeamIsOnAxisAligned;
        // Any segment whose beam flags differ from the first segment's aborts the SCM4 model.
        if (list.Count(item => item.HasBeamOnAxis != hasBeamOnAxis || item.BeamIsOnAxisAligned != beamIsOnAxisAligned) > 0)
        {
            var logText = $"For capacity model Id = {capacityModelId}, Name = {capacityModelName} and Type = {model.CapacityModel.Type}, " +
                $"the beam segments on connection {connectionKey} have different values for 'HasBeamOnAxis' or 'BeamIsOnAxisAligned'. " +
                "This is an error condition.";
            throw new SesamCoreUlsCapacityModelException("UlsSGCMChecker.GetBeamSegmentAndTransformationInformation. -- " +
                logText + RPC201References.Messages.AbortsCurrentCapacityModelB);
        }
    }

    private void CheckBeamSegmentAndTransformationInformation(
        string capacityModelId,
        string capacityModelName,
        int connectionKey,
        List<OnAxisInformation> onAxisInformationList,
        List<StiffenerModelSegmentInformation> list)
    {
        // Check that all stiffener segments have a beam
        var count = list.Count(item => !item.HasBeamOnAxis);
        // A segment without a beam aborts the model; this message uses the
        // AbortsCurrentCapacityModelC text.
        if (count > 0)
        {
            var logString = $"For capacity model Id = {capacityModelId}, Name = {capacityModelName} and Type = {model.CapacityModel.Type}, " +
                $"not all beam segments on connection {connectionKey} has a beam attached. " +
                "This is an error condition.";
            throw new SesamCoreUlsCapacityModelException("UlsSGCMChecker.GetBeamSegmentAndTransformationInformation. -- " +
                logString + RPC201References.Messages.AbortsCurrentCapacityModelC);
        }
        // Check that all stiffener segments have the same direction
        var first = list.First();
        var beamIsOnAxisAligned = first.BeamIsOnAxisAligned;
        // Counts the segments whose alignment differs from the first.
        count = list.Count(item => item.BeamIsOnAxisAligned != beamIsOnAxisAligned);
        // Cross-section IDs from every beam on every on-axis path are gathered; any count other
        // than exactly one distinct ID adds one to count, so the same error reports it.
        var crossSectionSet = new SortedSet<int>();
        foreach (var path in onAxisInformationList)
        {
            foreach (var item in path.BeamInformation)
            {
                foreach (var csId in item.CrossSectionId)
                {
                    crossSectionSet.Add(csId);
                }
            }
        }
        if (crossSectionSet.Count != 1)
        {
            count++;
        }
        if (count > 0)
        {
            var logString = $"For capacity model Id = {capacityModelId}, Name = {capacityModelName} and Type = {model.CapacityModel.Type}, " +
                $"the beam segments on connection {connectionKey} have different values for 'Cross-section' and/or 'Beam is aligned'.";
            logString += Environment.NewLine;
            // Each beam's on-axis information is listed in the message to show which values
            // differ.
            foreach (var path in onAxisInformationList)
            {
                foreach (var item in path.BeamInformation)
                {
                    logString += OnAxisInformationAboutBeams.ToString(item, CultureInfo.InvariantCulture) + Environment.NewLine;
                }
            }
            logString += "This is an error condition.";
            throw new SesamCoreUlsCapacityModelException("UlsSGCMChecker.GetBeamSegmentAndTransformationInformation. -- " +
                logString + RPC201References.Messages.AbortsCurrentCapacityModelC);
        }
    }

    /// <summary>
    /// Builds a GCM3 girder check model from the first plate's material, the matching girder
    /// section and the plate thicknesses; other girder types and missing sections throw.
    /// </summary>
    private GirderCheckModel GetGirderCheckModelForRuleCheck(
        int connectionKey,
        UlsJnlWorkflowData workflowData,
        PlateGeometryOptions engineeringPlateGeometryOption = PlateGeometryOptions.OverwriteReduceThicknessArea)
    {
        // A connection ID not present in the capacity model throws KeyNotFoundException here.
        StiffenerAndPlates stiffenerAndPlates = stiffenersAndPlatesOnConnectionId[connectionKey];
        // Stiffeners on the connection are rejected here; they are built by
        // GetStiffenerModelForRuleCheck.
        if (stiffenerAndPlates.Stiffener.StiffenerFunction != EntStiffenerFunction.Girder)
        {
            throw new SesamCoreUlsCapacityModelException("The found reinforcement is not specified as a " +
                "EntStiffenerFunction.Girder, but a girder check is requested." + RPC201References.Messages.AbortsCurrentCapacityModelB);
        }

        var model2 = model.CapacityModel;
        // Only GCM3 builds a model; GCM1, GCM2 and GCM4 throw, although the constructor created a
        // girder check for them.
        if (model2.Type == EntCapacityModelType.GCM3)
        {
            // As for stiffeners, a material-factor directive in the workflow data takes precedence
            // over the first plate's gamma_M.
            double materialFactor = workflowData.MaterialFactorDirectiveIsAssigned
                ? workflowData.MaterialFactor.Gamma
                : stiffenerAndPlates.Plates.First().Material.GammaM;

            // NOTE: It seems per 2025-09-22 to be allowed to have different material in stiffener and plates.
            // Check for the same values have been removed.
            var recToolMaterial = new CodeCheck.Plates.Material(
                eModulus: stiffenerAndPlates.Plates.First().Material.E,
                gModulus: stiffenerAndPlates.Plates.First().Material.G,
                fy: stiffenerAndPlates.Plates.First().Material.fy,
                gammaM: materialFactor,
                poissonRatio: stiffenerAndPlates.Plates.First().Material.PoissonRatio);

            // Section lookup as in the stiffener builder; First throws on empty lists and Find
            // returns null when nothing matches.
            var section = stiffenerAndPlates.Stiffener.Sections.Find(x =>
                    x.SectionId == stiffenerAndPlates.Stiffener.StiffenerSections.First().ConnectedSections.First().SectionId);

            if (section != null)
            {
                // The embedded stiffener model takes the girder section and both plate
                // thicknesses, with plate widths, stiffener length and girder length set to 1.
                var stiffenerCheckModel = new StiffenerCheckModel()
                {
                    CapacityModelId = "DummyStiffener",
                    Material = recToolMaterial,
                    StiffenerLength = 1,
                    GirderLength = 1,
                    PlateGeometry = new CapacityModelPlateGeometry(
                        1.0,
                        1.0,
                        stiffenerAndPlates.Plates.First().Geometry.Thickness,
                        stiffenerAndPlates.Plates.Last().Geometry.Thickness,
                        engineeringPlateGeometryOption
                    ),
                    WebShearCorrection = StiffenerCheckModel.WebShearCorrectionOption.On,
                    Section = section.SectionParameters,
                    GeneralSection = section.SectionGeneral,
                    SectionType = section.SectionType,
                };

                // The support and bracket distances are set to 1; the capacity model ID is
                // converted with the current culture here.
                var girderCheckModel = new GirderCheckModel
                {
                    CapacityModelId = model.CapacityModel.Id.ToString(),
                    Material = recToolMaterial,
                    StiffenerCheckModel = stiffenerCheckModel,
                    GirderSection = section.SectionParameters,
                    GeneralSection = section.SectionGeneral,
                    GirderSectionType = section.SectionType,
                    DistanceBetweenLateralSupports = 1,
                    DistanceBetweenTrippingBrackets = 1,
                };

                return girderCheckModel;
            }
            else
            {
                // Reached when no section of the girder matches the referenced section ID.
                var logText = $"The buckling capacity model {model2.Name} of type {model2.Type}, does not have any section defined for the girder(s).";
                Logger.LogError(logText);
                throw new SesamCoreUlsCapacityModelException(logText + RPC201References.Messages.AbortsCurrentCapacityModelB);
            }
        }
        else
        {
            var logText2 = $"The buckling capacity model {model2.Name} is of type {model2.Type}, which is unsupported. Supported girder types are GCM3.";
            Logger.LogError(logText2);
            throw new SesamCoreUlsCapacityModelException(logText2 + RPC201References.Messages.AbortsCurrentCapacityModelB);
        }
    }

    private StiffenerCheckModel.StiffenerBoundaryConditionOption GetSupportType(
        IBucklingCheckInput BucklingCheckInput)
    {
        // The null-conditional access gives null when the directive is missing; an option other
        // than Sniped or Continuous also falls through to Undefined.
        var option = BucklingCheckInput.BucklingSupportTypeDirective?.BucklingSupportTypeOption;
        if (option != null)
        {
            switch (option)
            {
                case BucklingSupportTypeOptions.Sniped:
                    return StiffenerCheckModel.StiffenerBoundaryConditionOption.Sniped;
                case BucklingSupportTypeOptions.Continuous:
                    return StiffenerCheckModel.StiffenerBoundaryConditionOption.Continuous;
            }
        }
        // Without the directive the per-end support types from the capacity model decide.
        return StiffenerCheckModel.StiffenerBoundaryConditionOption.Undefined;
    }

    /// <summary>
    /// Resolves one end of a stiffener, used for the first and the third cross-section.
    /// </summary>
    private StiffenerCheckModel.StiffenerBoundaryConditionOption GetSupportType(EntSupportType supportTypeFromCapacityModel)
    {
        // A directive value applies to both ends alike; per-end values are consulted only when it
        // is Undefined.
        if (supportType != StiffenerCheckModel.StiffenerBoundaryConditionOption.Undefined)
        {
            return supportType;
        }
        // A sniped end stays sniped. Every other support type counts as continuous.
        return supportTypeFromCapacityModel == EntSupportType.Sniped
            ? StiffenerCheckModel.StiffenerBoundaryConditionOption.Sniped
            : StiffenerCheckModel.StiffenerBoundaryConditionOption.Continuous;
    }
}
