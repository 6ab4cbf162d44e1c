/*
 * Turns a parsed sequence of JNL execution actions into fatigue-check analysis network nodes, and
 * exposes the settings it parsed along the way. BuildWorkflow walks the actions lazily and
 * dispatches each one by command kind. FILE, CREATE, ASSIGN, DEFINE and SET directives only update
 * the builder's fields and yield null, which BuildWorkflow drops. Each RUN with a FatigueCheck
 * directive yields a preparation node and an execution node, built from the state gathered up to
 * that point, so where a directive sits relative to a RUN decides whether it affects that run. The
 * time history directive is the exception: it is looked up across all actions before the walk
 * begins. The getters report the state reached so far, so they reflect the whole JNL only once the
 * workflow has been fully enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using MELVENIX.Sesam.Core.Actions;
using MELVENIX.Sesam.Core.Directives;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Set;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementMapping;
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementNodeMappingCommon;
using MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;
using MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.NodeMapping;
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.File;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Run;
using MELVENIX.Sesam.Core.FatigueAnalysis.Helpers;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders
{
    /// <summary>
    /// Provides the nodes for the fatigue check workflow describes in the JNL file
    /// </summary>
    public class FatigueJnlWorkflowBuilder : IJnlWorkflowBuilder
    {
        // Setting readers (the resulting parsed values):

        public SesamFatigueSectorMethod GetSectorMethod()
        {
            // Stays Automatic unless an ElementScreeningSectorMethod assign directive has been
            // processed; the last such directive wins.
            return sectorMethod;
        }

        public SesamFatigueCheckPointElementMethod GetElementScreeningMethod()
        {
            // Defaults to Screening2D; each processed ElementScreeningMethod assign directive
            // overwrites it.
            return elementScreeningMethod;
        }

        public ICheckPointAnalysisDataOptions GetAnalysisDataOutputOptions()
        {
            // Replaced by the Level of each processed ElementScreeningIntermediateOutput define
            // directive, together with the text format.
            return analysisDataOutputOptions;
        }

        public AnalysisDataTextFileFormat GetTextFileFormat()
        {
            // None until an intermediate-output define directive maps its text format;
            // unrecognised formats also map to None.
            return textFileFormat;
        }

        /// <summary>
        /// Defaults to a semicolon; each CsvSeparatorDirective set directive replaces it.
        /// </summary>
        public char GetCsvSeparator() { return csvSeparator; }
        /// <summary>
        /// Lets callers tell an explicit sector method from the Automatic default; it becomes true
        /// on any assignment, even one that names Automatic, and is never reset.
        /// </summary>
        public bool WasSectorMethodExplicitlyAssigned() { return sectorMethodExplicitlyAssigned; }
        /// <summary>
        /// Defaults to true and sector angle to 45 degrees; each set directive of the matching type
        /// overwrites its value.
        /// </summary>
        public bool GetUseWeldNormalLine() { return useWeldNormalLine; }
        public double GetSectorAngleDegrees() { return sectorAngleDegrees; }

        /// <summary>
        /// Filled at the start of BuildWorkflow, so it is null before the workflow is enumerated or
        /// when the JNL holds no such directive.
        /// </summary>
        public TimeHistoryFatigueTime GetTimeHistoryDirective() { return timeHistoryDirective; }

        public FatigueCheckPointSpecificationSestra GetFatigueCheckPointSpecificationSestra()
        {
            // The most recent Line-type specification from a CREATE FatigueCheckPoints with an
            // element check; it is null if none has been processed.
            return currentElementCheckPointSpecification;
        }

        /// <summary>
        /// Keyed by name ignoring case; a later CREATE with the same name replaces the earlier
        /// definition.
        /// </summary>
        public IReadOnlyDictionary<string, WeldNormalLineDefinitionDirective> GetWeldNormalLineDefinitions()
            => weldNormalLineDefinitions;

        /// <summary>
        /// External (ASSIGN-time) weld normal line assignments — one entry per
        /// WELD-NORMAL-LINE-TO-ELEMENT directive in source order: Element (per-
        /// element), ElementSet (per-named-set), or Default (whole-model).
        /// </summary>
        public IReadOnlyList<Assignment<string>> GetWeldNormalLineToElementAssignments()
            => weldNormalLineToElementAssignments;

        /// <summary>
        /// External (ASSIGN-time) WELD-NORMAL-LINE → ELEMENT-SCREENING-CHECKPOINT-SET
        /// bindings (one entry per ASSIGN … WELD-NORMAL-LINE-TO-CHECKPOINT-SET).
        /// </summary>
        public IReadOnlyList<WeldNormalLineToCheckpointSetDirective> GetWeldNormalLineToCheckpointSetAssignments()
            => weldNormalLineToCheckpointSetAssignments;

        /// <summary>
        /// Keyed ignoring case, so for example DECK and deck address the same definition; a later
        /// CREATE with the same name overwrites it.
        /// </summary>
        public IReadOnlyDictionary<string, ElementScreeningCheckpointSetDefinitionDirective> GetCheckpointSetDefinitions()
            => checkpointSetDefinitions;

        /// <summary>
        /// Null when no set directive has named a set; it may also hold ALL, which
        /// ResolveActiveCheckpointIds and the run naming treat as no restriction.
        /// </summary>
        public string GetActiveCheckpointSetName() => activeCheckpointSetName;

        /// <summary>
        /// Number of screening elements whose checkpoint id belongs to the active
        /// "ELEMENT-SCREENING-CHECKPOINT-SET".
        /// Without a set this is just the screening model's element count.
        /// </summary>
        public int GetEffectiveScreeningElementCount(SifScreeningModelJson screeningModel)
        {
            // Resolved when called, not cached, so an active set name that was never created
            // throws InvalidOperationException here too.
            var activeIds = ResolveActiveCheckpointIds();
            // Example: four screening elements with checkpoint ids 3, 3, 7 and 9 and an active set
            // that expands to {3, 7} give 3; with no set or ALL the result is 4.
            return activeIds == null ? screeningModel.ScreeningElements.Count
                                     : screeningModel.ScreeningElements.Count(se => activeIds.Contains(se.CheckPointId));
        }

        /// <summary>
        /// Passed to each ElementFatigueCheckNode when its RUN is reached, so a RUN uses the last
        /// Line-type specification created before it.
        /// </summary>
        private FatigueCheckPointSpecificationSestra? currentElementCheckPointSpecification;
        /// <summary>
        /// Set once per BuildWorkflow call from the first matching directive, and handed to both
        /// kinds of preparation node.
        /// </summary>
        private TimeHistoryFatigueTime? timeHistoryDirective;
        private SesamFatigueCheckPointElementMethod elementScreeningMethod = SesamFatigueCheckPointElementMethod.Screening2D;
        private SesamFatigueSectorMethod sectorMethod = SesamFatigueSectorMethod.Automatic;
        private bool sectorMethodExplicitlyAssigned = false;

        /// <summary>
        /// Every parsed check-point specification in CREATE order, whatever its type; only
        /// Line-type ones also become the current specification.
        /// </summary>
        private readonly List<FatigueCheckPointSpecificationSestra> checkPointSpecs;
        private readonly IElementSets? elementSets;

        /// <summary>
        /// Element-targeted stress-type K-factor assignments (RSV/STKFE), kept in the
        /// order written in the JNL directive list.
        /// </summary>
        private readonly List<Assignment<StressTypeKFactorsSpecification>> elementStressTypeKFactorsAssignments;
        /// <summary>
        /// Filled from elementStressTypeKFactorsAssignments only once, when the first element RUN
        /// builds its preparation node; assignments made after that never reach it.
        /// </summary>
        private readonly ElementMapper<StressTypeKFactorsSpecification> elementMapperStressTypeKFactors;
        private readonly INodeSets? nodeSets;

        /// <summary>
        /// Node-targeted ("hot-spot") stress-type K-factor assignments. Same pattern as
        /// elementStressTypeKFactorsAssignments but for ASSIGN-HOT-SPOT-STRESS-TYPE-K-FACTORS.
        /// </summary>
        private readonly List<Assignment<StressTypeKFactorsSpecification>> nodeStressTypeKFactorsAssignments;
        /// <summary>
        /// Filled from nodeStressTypeKFactorsAssignments only once, at the first hotspot RUN of any
        /// of the three hotspot calculation types.
        /// </summary>
        private readonly NodeMapper<StressTypeKFactorsSpecification> nodeMapperStressTypeKFactors;
        /// <summary>
        /// SN-curve assignments in JNL order; the builder passes this list itself, not a copy made
        /// here, to each element fatigue-check node.
        /// </summary>
        private readonly List<Assignment<SnCurveReference>> snCurveAssignments;
        private readonly SifScreeningModelJson screeningModel;
        /// <summary>
        /// Not readonly because a FILE OPEN of a capacity model replaces the hot spots given to the
        /// constructor.
        /// </summary>
        private IEnumerable<SifHotSpotJson> hotspots;
        private readonly ISnCurveLibrary snCurveLibrary;
        private readonly IUnitAdapter unitAdapter;
        /// <summary>
        /// These guards limit each builder to one element preparation node and one hotspot
        /// preparation node; later RUNs of the same kind get only an execution node.
        /// </summary>
        private bool hasCreatedElementCheckPreparationNode;
        private bool hasCreatedHotSpotCheckPreparationNode;
        /// <summary>
        /// Passed unchanged to the element preparation node.
        /// </summary>
        private bool peakAndValley;
        private bool useWeldNormalLine = true;
        private double sectorAngleDegrees = 45.0;
        /// <summary>
        /// Intermediate output options parsed across Define commands for csv/dat file output.
        /// Stays at <see cref="CheckPointAnalysisDataOptions.None"/> when no
        /// <c>DEFINE ELEMENT-SCREENING-INTERMEDIATE-OUTPUT</c> directive has been seen.
        /// </summary>
        private ICheckPointAnalysisDataOptions analysisDataOutputOptions = CheckPointAnalysisDataOptions.None;
        private AnalysisDataTextFileFormat textFileFormat = AnalysisDataTextFileFormat.None;
        private char csvSeparator = ';';
        private readonly Dictionary<string, WeldNormalLineDefinitionDirective> weldNormalLineDefinitions
            = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// External WELD-NORMAL-LINE → element bindings collected from ASSIGN
        /// WELD-NORMAL-LINE-TO-ELEMENT in the JNL.
        /// </summary>
        private readonly List<Assignment<string>> weldNormalLineToElementAssignments = new();

        /// <summary>
        /// External WELD-NORMAL-LINE → ELEMENT-SCREENING-CHECKPOINT-SET bindings from
        /// ASSIGN:-time WELD-NORMAL-LINE-TO-CHECKPOINT-SET directives.
        /// </summary>
        private readonly List<WeldNormalLineToCheckpointSetDirective> weldNormalLineToCheckpointSetAssignments = new();
        /// <summary>
        /// Looked up by ResolveActiveCheckpointIds using the active set name.
        /// </summary>
        private readonly Dictionary<string, ElementScreeningCheckpointSetDefinitionDirective> checkpointSetDefinitions
            = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>Active ELEMENT-SCREENING-CHECKPOINT-SET name from JNL (null = no
        /// restriction → process every element).</summary>
        private string? activeCheckpointSetName;

        /// <summary>
        /// Only stores its arguments and creates empty assignment lists. The K-factor mappers get
        /// the element and node set lookups here, but they receive their assignments only at the
        /// first RUN of their kind. Both elementSets and nodeSets may be null.
        /// </summary>
        public FatigueJnlWorkflowBuilder(IElementSets? elementSets,
            INodeSets? nodeSets,
            SifScreeningModelJson screeningModel,
            IEnumerable<SifHotSpotJson> hotSpots,
            ISnCurveLibrary snCurveLibrary,
            IUnitAdapter unitAdapter,
            bool peakAndValley)
        {
            this.screeningModel = screeningModel;
            this.hotspots = hotSpots;
            this.snCurveLibrary = snCurveLibrary;
            this.unitAdapter = unitAdapter;
            this.peakAndValley = peakAndValley;
            this.elementSets = elementSets;
            this.nodeSets = nodeSets;
            checkPointSpecs = new List<FatigueCheckPointSpecificationSestra>();
            snCurveAssignments = new List<Assignment<SnCurveReference>>();
            elementStressTypeKFactorsAssignments = new List<Assignment<StressTypeKFactorsSpecification>>();
            elementMapperStressTypeKFactors = new ElementMapper<StressTypeKFactorsSpecification>(elementSets);

            nodeStressTypeKFactorsAssignments = new List<Assignment<StressTypeKFactorsSpecification>>();
            nodeMapperStressTypeKFactors = new NodeMapper<StressTypeKFactorsSpecification>(nodeSets);
        }

        /// <summary>
        /// Builds the procedure workflow to produce output for the defined hot-spots from the JNL.
        /// </summary>
        /// <returns>Workflow of analysis nodes</returns>
        public IEnumerable<IAnalysisNetworkNode?> BuildWorkflow(IEnumerable<IExecutionAction> commands)
        {
            // Evaluated before any command is processed, so a time history directive written after
            // a RUN still reaches that RUN's nodes. This enumerates the commands a second time, so
            // the sequence needs to yield the same items on each pass.
            timeHistoryDirective = GetTimeHistoryDirective(commands);

            // Because this method is an iterator, nothing runs until the caller enumerates the
            // result, and each directive takes effect only when the enumeration reaches it.
            // Builder fields are never reset, so a second enumeration appends to the same
            // assignment lists and yields no further preparation nodes.
            foreach (var command in commands)
            {
                // Every Parse method is itself an iterator, so its side effects happen here, while
                // the inner foreach pulls its items.
                var workflowNodes = Process(command);

                // Most directives yield a single null, and even a RUN's preparation or execution
                // node can be null, so nulls are filtered out here.
                foreach (var node in workflowNodes){
                    if(node != null)
                    {
                        yield return node;
                    }
                }
            }
        }
        /// <summary>
        /// Gets the time history directive used for cyclic timing in fatigue calculations.
        /// </summary>
        public TimeHistoryFatigueTime? GetTimeHistoryDirective(IEnumerable<IExecutionAction> commands)
        {
            // Takes only the first matching directive; later ones are ignored. Returns null when
            // there is none.
            return commands
                .FirstOrDefault(c => c.Directive is TimeHistoryFatigueTime)?.Directive
                as TimeHistoryFatigueTime;
        }

        private IEnumerable<IAnalysisNetworkNode?> Process(IExecutionAction command)
        {
            // Command kinds not listed here add no nodes and change no state.
            return command switch
            {
                Actions.File fileCommand => ParseFileCommand(fileCommand),
                Create createCommand => ParseCreateCommand(createCommand),
                Assign assignCommand => ParseAssignCommand(assignCommand),
                Define defineCommand => ParseDefineCommand(defineCommand),
                Set setCommand => ParseSetCommand(setCommand),
                Run runCommand => ParseRunCommand(runCommand),
                _ => Enumerable.Empty<IAnalysisNetworkNode?>()
            };
        }

        private IEnumerable<IAnalysisNetworkNode?> ParseFileCommand(Actions.File fileCommand)
        {
            // Always yields exactly one item. That item is null even for an OpenFile directive, so
            // BuildWorkflow discards it.
            yield return fileCommand.Directive switch
            {
                OpenFile openFile => OpenFile(openFile),
                _ => null
            };
        }

        private IAnalysisNetworkNode? OpenFile(OpenFile openFile)
        {
            // File types without a case here leave the builder unchanged and fall through to
            // return null.
            switch (openFile.FileType)
            {
                case FileType.SinDirectAccess:
                    throw new NotImplementedException("SIN file reading not yet implemented.");
                case FileType.CapacityModel:
                    // A relative FilePrefix is resolved against the process's current working
                    // directory.
                    string path = System.IO.Path.GetFullPath(openFile.FilePrefix);
                    if (System.IO.File.Exists(path))
                    {
                        var fileContent = System.IO.File.ReadAllText(path);
                        // The capacity model file is read as a JSON array of hot spots. The
                        // resulting list replaces the constructor's hot spots, but only hotspot
                        // preparation nodes built at a later RUN see it.
                        var jnl = JsonConvert.DeserializeObject<List<SifHotSpotJson>>(fileContent);
                        hotspots = jnl;
                    }
                    else
                    {
                        // A missing file stops the enumeration of BuildWorkflow with this
                        // exception at the point the FILE command is reached.
                        throw new System.IO.FileNotFoundException($"File {path} not found.");
                    }
                    break;
            }
            return null;
        }

        private IEnumerable<IAnalysisNetworkNode?> ParseAssignCommand(Assign assignCommand)
        {
            // Each assign directive only records state; directive types not matched here also
            // yield null.
            yield return assignCommand.Directive switch
            {
                SnCurve snCurve => AssignSnCurve(snCurve),
                StressTypeKFactors stressTypeKFactors => AssignStressTypeKFactors(stressTypeKFactors),
                HotSpotStressTypeKFactors stressTypeKFactors => AssignHotSpotStressTypeKFactors(stressTypeKFactors),
                ElementScreeningMethod elementScreeningMethodDirective => AssignElementScreeningMethod(elementScreeningMethodDirective),
                ElementScreeningSectorMethod elementScreeningSectorMethodDirective => AssignElementScreeningSectorMethod(elementScreeningSectorMethodDirective),
                WeldNormalLineToElementDirective wnl => AssignWeldNormalLineToElement(wnl),
                WeldNormalLineToCheckpointSetDirective wnlSet => AssignWeldNormalLineToCheckpointSet(wnlSet),
                _ => null
            };
        }

        private IAnalysisNetworkNode? AssignStressTypeKFactors(StressTypeKFactors stressTypeKFactors)
        {
            // The factors are copied into a new array, so this specification does not share the
            // directive's collection.
            var stressTypeKFactorsSpecification = new StressTypeKFactorsSpecification()
            {
                StressConcentrationFactors = stressTypeKFactors.StressConcentrationFactors.ToArray()
            };

            // Selection picks the target: ElementId gives one element, ElementSet gives a named
            // set, and anything else gives a whole-model default. Entries are appended, not
            // merged, so the mapper and the fatigue-check node that read this list decide how
            // overlapping targets resolve.
            switch (stressTypeKFactors.Selection)
            {
                case StressTypeKFactorSelection.ElementId:
                    elementStressTypeKFactorsAssignments.Add(new ElementAssignment<StressTypeKFactorsSpecification>
                    {
                        ElementId = stressTypeKFactors.ElementId,
                        Value = stressTypeKFactorsSpecification,
                    });
                    break;
                case StressTypeKFactorSelection.ElementSet:
                    elementStressTypeKFactorsAssignments.Add(new ElementSetAssignment<StressTypeKFactorsSpecification>
                    {
                        ElementSet = stressTypeKFactors.ElementName,
                        Value = stressTypeKFactorsSpecification,
                    });
                    break;
                default:
                    elementStressTypeKFactorsAssignments.Add(new DefaultAssignment<StressTypeKFactorsSpecification>
                    {
                        Value = stressTypeKFactorsSpecification,
                    });
                    break;
            }

            // no nodes to build for this directive
            return null;
        }

        private IAnalysisNetworkNode? AssignHotSpotStressTypeKFactors(HotSpotStressTypeKFactors stressTypeKFactors)
        {
            // Mirrors the element version for hot-spot nodes: NodeId gives one node, NodeSet gives
            // a named node set, and anything else gives a default.
            var stressTypeKFactorsSpecification = new StressTypeKFactorsSpecification()
            {
                StressConcentrationFactors = stressTypeKFactors.StressConcentrationFactors.ToArray()
            };

            // Entries added after the first hotspot RUN still go into this list but never reach
            // nodeMapperStressTypeKFactors, which is filled only once.
            switch (stressTypeKFactors.Selection)
            {
                case HotSpotStressTypeKFactorSelection.NodeId:
                    nodeStressTypeKFactorsAssignments.Add(new NodeAssignment<StressTypeKFactorsSpecification>
                    {
                        NodeId = stressTypeKFactors.NodeId,
                        Value = stressTypeKFactorsSpecification,
                    });
                    break;
                case HotSpotStressTypeKFactorSelection.NodeSet:
                    nodeStressTypeKFactorsAssignments.Add(new NodeSetAssignment<StressTypeKFactorsSpecification>
                    {
                        NodeSet = stressTypeKFactors.NodeName,
                        Value = stressTypeKFactorsSpecification,
                    });
                    break;
                default:
                    nodeStressTypeKFactorsAssignments.Add(new DefaultAssignment<StressTypeKFactorsSpecification>
                    {
                        Value = stressTypeKFactorsSpecification,
                    });
                    break;
            }

            // no nodes to build for this directive
            return null;
        }

        private IAnalysisNetworkNode? AssignElementScreeningMethod(
            ElementScreeningMethod elementScreeningMethodDirective)
        {
            // The last assignment wins; the value is read when the element preparation node is
            // constructed.
            elementScreeningMethod = elementScreeningMethodDirective.Method;
            // no nodes to build for this directive
            return null;
        }

        private IAnalysisNetworkNode? AssignElementScreeningSectorMethod(
            ElementScreeningSectorMethod elementScreeningSectorMethodDirective)
        {
            sectorMethod = elementScreeningSectorMethodDirective.Method;
            sectorMethodExplicitlyAssigned = true;
            // no nodes to build for this directive
            return null;
        }

        /// <summary>
        /// Records a WELD-NORMAL-LINE-TO-ELEMENT assignment as a per-element, per-set
        /// or default entry.
        /// </summary>
        private IAnalysisNetworkNode? AssignWeldNormalLineToElement(WeldNormalLineToElementDirective directive)
        {
            // Uses the same three-way targeting as the K-factor and SN-curve assignments. The
            // stored value is only the weld normal line name, and this code does not check it
            // against weldNormalLineDefinitions.
            switch (directive.Selection)
            {
                case WeldNormalLineToElementSelection.ElementId:
                    weldNormalLineToElementAssignments.Add(new ElementAssignment<string>
                    {
                        ElementId = directive.ElementId,
                        Value = directive.WnlName,
                    });
                    break;

                case WeldNormalLineToElementSelection.ElementSet:
                    weldNormalLineToElementAssignments.Add(new ElementSetAssignment<string>
                    {
                        ElementSet = directive.ElementName,
                        Value = directive.WnlName,
                    });
                    break;

                default:
                    weldNormalLineToElementAssignments.Add(new DefaultAssignment<string>
                    {
                        Value = directive.WnlName,
                    });
                    break;
            }

            return null;
        }

        /// <summary>
        /// Records a WELD-NORMAL-LINE-TO-CHECKPOINT-SET binding — this builder just
        /// collects the directive.
        /// </summary>
        private IAnalysisNetworkNode? AssignWeldNormalLineToCheckpointSet(WeldNormalLineToCheckpointSetDirective directive)
        {
            // Stored as the directive itself, in source order, for callers of
            // GetWeldNormalLineToCheckpointSetAssignments.
            weldNormalLineToCheckpointSetAssignments.Add(directive);
            return null;
        }

        private IEnumerable<IAnalysisNetworkNode?> ParseDefineCommand(Define defineCommand)
        {
            // Only the intermediate-output directive is handled; any other define directive yields
            // null and changes nothing.
            yield return defineCommand.Directive switch
            {
                ElementScreeningIntermediateOutput directive => ApplyElementScreeningIntermediateOutput(directive),
                _ => null
            };
        }

        private IEnumerable<IAnalysisNetworkNode?> ParseSetCommand(Set setCommand)
        {
            // Each set directive overwrites one setting, so later ones win. Settings are read when
            // a RUN builds its nodes, not here.
            yield return setCommand.Directive switch
            {
                CsvSeparatorDirective directive              => ApplyCsvSeparator(directive),
                UseWeldNormalLineDirective directive         => ApplyUseWeldNormalLine(directive),
                SectorAngleDirective directive               => ApplySectorAngle(directive),
                ActiveCheckpointSetDirective directive       => ApplyActiveCheckpointSet(directive),
                _ => null
            };
        }

        private IAnalysisNetworkNode?  ApplyCsvSeparator(CsvSeparatorDirective directive)
        {
            csvSeparator = directive.Separator;
            return null;
        }

        private IAnalysisNetworkNode?  ApplyUseWeldNormalLine(UseWeldNormalLineDirective directive)
        {
            useWeldNormalLine = directive.Use;
            return null;
        }

        private IAnalysisNetworkNode?  ApplySectorAngle(SectorAngleDirective directive)
        {
            // The angle is stored in degrees as given and read when the element preparation node
            // is built.
            sectorAngleDegrees = directive.AngleDegrees;
            return null;
        }

        private IAnalysisNetworkNode?  ApplyActiveCheckpointSet(ActiveCheckpointSetDirective directive)
        {
            // Only the name is stored. Its match against a CREATE definition is checked later, in
            // ResolveActiveCheckpointIds, so the SET may come before the CREATE as long as both
            // precede the RUN.
            activeCheckpointSetName = directive.SetName;
            return null;
        }

        /// <summary>
        /// Resolves the active "ELEMENT-SCREENING-CHECKPOINT-SET" to the checkpoint ids
        /// expanded from its member tokens, or null
        /// when no set is active / it refers to ALL (no restriction). Throws if a referenced
        /// set name was never defined in the JNL.
        /// </summary>
        private HashSet<int>? ResolveActiveCheckpointIds()
        {
            // An empty name and the name ALL, in any case, both mean every checkpoint. They return
            // null rather than an empty set, because an empty set would exclude every element.
            if (string.IsNullOrEmpty(activeCheckpointSetName)
                || activeCheckpointSetName.Equals("ALL", StringComparison.OrdinalIgnoreCase))
                return null;

            // The lookup ignores case, so a set directive naming deck finds a set created as DECK.
            if (!checkpointSetDefinitions.TryGetValue(activeCheckpointSetName, out var def))
                throw new InvalidOperationException(
                    $"SET ELEMENT-SCREENING-CHECKPOINT-SET references '{activeCheckpointSetName}' " +
                    "which was not defined by CREATE ELEMENT-SCREENING-CHECKPOINT-SET.");

            // Expanding the member tokens into ids is left to CheckpointSetTokenExpander, which
            // runs on every call.
            return CheckpointSetTokenExpander.Expand(def.CheckpointIdTokens);
        }

        private IAnalysisNetworkNode?  ApplyElementScreeningIntermediateOutput(
            ElementScreeningIntermediateOutput directive)
        {
            // Level and text format are replaced together, so a later directive overrides both.
            analysisDataOutputOptions = directive.Level;
            // Maps the directive's format enum onto the output enum one to one, with unrecognised
            // values falling back to None.
            textFileFormat = directive.TextFormat switch
            {
                IntermediateOutputTextFormat.None => AnalysisDataTextFileFormat.None,
                IntermediateOutputTextFormat.Csv => AnalysisDataTextFileFormat.Csv,
                IntermediateOutputTextFormat.Dat => AnalysisDataTextFileFormat.Dat,
                _ => AnalysisDataTextFileFormat.None,
            };
            return null;
        }

        private IAnalysisNetworkNode? AssignSnCurve(SnCurve snCurve)
        {
            // The directive's collection becomes the curve institution, and its id becomes the
            // curve name.
            var snCurveRef = new SnCurveReference()
            {
                SnCurveInstitution = snCurve.SnCurveCollection,
                SnCurveName = snCurve.SnCurveId
            };
            // Selection picks the target the same way as the K-factor assignments: one element, a
            // named element set, or a whole-model default.
            switch (snCurve.Selection)
            {
                case SnCurveSelection.ElementId:
                    snCurveAssignments.Add(new ElementAssignment<SnCurveReference>
                    {
                        ElementId = snCurve.ElementId,
                        Value = snCurveRef
                    });
                    break;
                case SnCurveSelection.ElementSet:
                    snCurveAssignments.Add(new ElementSetAssignment<SnCurveReference>
                    {
                        ElementSet = snCurve.ElementName,
                        Value = snCurveRef
                    });
                    break;
                default:
                    snCurveAssignments.Add(new DefaultAssignment<SnCurveReference>
                    {
                        Value = snCurveRef
                    });
                    break;
            }
            return null;
        }

        private IEnumerable<IAnalysisNetworkNode?> ParseRunCommand(Run? runCommand)
        {
            // For one RUN the preparation node is yielded before the execution node; either may be
            // null, and BuildWorkflow then drops it.
            yield return BuildPreparationNode(runCommand);
            yield return BuildExecutionNode(runCommand);
        }

        /// <summary>
        /// A null run or a run directive other than FatigueCheck gives no preparation node.
        /// </summary>
        private IAnalysisNetworkNode? BuildPreparationNode(Run? run)
            => (run?.Directive ?? null) switch
            {
                FatigueCheck fatigueCheck => CreateFatigueCheckPreparationNode(fatigueCheck),
                _ => null
            };

        private IAnalysisNetworkNode? CreateFatigueCheckPreparationNode(FatigueCheck fatigueCheck)
        {
            // Element checks and the three hotspot types each have their own preparation node; any
            // other calculation type gets none.
            switch (fatigueCheck.RunCalculationType)
            {
                case RunCalculationType.ElementFatigueCheck:
                {
                    // Only the first element RUN gets a preparation node. That node takes the
                    // screening method, sector settings, K factors and active set in effect at
                    // that point, so later changes never reach a preparation node.
                    if (hasCreatedElementCheckPreparationNode)
                    {
                        // we already processed the element assignments
                        return null; 
                    }
                    // Fills the mapper with the element K-factor assignments collected so far,
                    // translating external element ids when element sets are present, before the
                    // mapper is handed to the node.
                    AssignStressTypeKFactors(elementStressTypeKFactorsAssignments);
                    hasCreatedElementCheckPreparationNode = true;
                    // Throws if the active set name was never created; null means no restriction.
                    var activeIds = ResolveActiveCheckpointIds();
                    return new ElementCheckPreparationNode(screeningModel, snCurveLibrary, unitAdapter, elementMapperStressTypeKFactors,
                        SesamCoreContext.Sestra, elementScreeningMethod, sectorMethod, useWeldNormalLine, sectorAngleDegrees,
                        timeHistoryDirective, peakAndValley, activeIds);
                }
                case RunCalculationType.HotspotFatigueCheckPlate:
                case RunCalculationType.HotspotMultiaxial:
                case RunCalculationType.HotspotFatigueCheckPlateMultiDir:
                {
                    // One flag covers all three hotspot calculation types, so for example a plate
                    // RUN followed by a multiaxial RUN yields a single hotspot preparation node.
                    if (hasCreatedHotSpotCheckPreparationNode)
                    {
                        // we already processed the node assignments
                        return null;
                    }
                    // Fills the node mapper from the hot-spot K-factor assignments gathered so
                    // far, translating external node ids when node sets are present.
                    AssignHotSpotStressTypeKFactors(nodeStressTypeKFactorsAssignments);
                    hasCreatedHotSpotCheckPreparationNode = true;
                    // Uses the hot spots as they stand now, including any loaded by an earlier
                    // FILE OPEN.
                    return new HotSpotCheckPreparationNode(hotspots, snCurveLibrary, unitAdapter, nodeMapperStressTypeKFactors, timeHistoryDirective);
                }
                default:
                    return null;
            }
        }

        private void AssignStressTypeKFactors(IEnumerable<Assignment<StressTypeKFactorsSpecification>> assignments)
        {
            elementMapperStressTypeKFactors.AssignObjects(assignments, elementSets?.ExternalToInternalElementIds);
        }

        private void AssignHotSpotStressTypeKFactors(IEnumerable<Assignment<StressTypeKFactorsSpecification>> assignments)
        {
            nodeMapperStressTypeKFactors.AssignObjects(assignments, nodeSets?.ExternalToInternalNodeIds);
        }

        private IAnalysisNetworkNode? BuildExecutionNode(Run? run)
        {
            // A null run or a non-FatigueCheck directive gives no execution node.
            return run?.Directive switch
            {
                FatigueCheck fatigueCheck => CreateFatigueCheck(fatigueCheck),
                _ => null
            };
        }

        private IAnalysisNetworkNode? CreateFatigueCheck(FatigueCheck fatigueCheck)
        {
            return CreateLeanFatigueCheck(fatigueCheck);
        }

        private IAnalysisNetworkNode? CreateLeanFatigueCheck(FatigueCheck fatigueCheck)
        {
            // Unlike preparation, every element RUN and every hotspot RUN gets its own execution
            // node.
            switch (fatigueCheck.RunCalculationType)
            {
                case RunCalculationType.ElementFatigueCheck:
                {
                    // When the JNL has selected a named ELEMENT-SCREENING-CHECKPOINT-SET, the
                    // run name is suffixed with the set name. The restriction
                    // itself is applied in the preparation node.
                    var runNameLean = string.IsNullOrEmpty(activeCheckpointSetName)
                        || activeCheckpointSetName.Equals("ALL", StringComparison.OrdinalIgnoreCase)
                        ? fatigueCheck.RunName
                        : fatigueCheck.RunName + "_" + activeCheckpointSetName;
                    // Example: RunName FLS with active set DECK names the node FLS_DECK, while
                    // with no set or ALL it stays FLS. The builder's SN-curve and K-factor lists
                    // are passed as they are, not copied here.
                    return new ElementFatigueCheckNode(SesamCoreContext.Sestra, elementSets)
                    {
                        RunName = runNameLean,
                        RunDescription = fatigueCheck.RunDescription,
                        SnCurveAssignments = snCurveAssignments,
                        SnCurveLibrary = snCurveLibrary,
                        StressTypeKFactorsAssignments = elementStressTypeKFactorsAssignments,
                        UnitAdapter = unitAdapter,
                        FatigueCheckPointSpecification = currentElementCheckPointSpecification
                    };
                }
                case RunCalculationType.HotspotFatigueCheckPlate:
                case RunCalculationType.HotspotMultiaxial:
                case RunCalculationType.HotspotFatigueCheckPlateMultiDir:
                    // Each hotspot RUN gets its own strategy instance. Only the three types routed
                    // here reach CreateHotspotFatigueStrategy, so its throwing arm is not hit from
                    // this call.
                    return new HotSpotFatigueCheckNode(elementSets)
                    {
                        RunName = fatigueCheck.RunName,
                        RunDescription = fatigueCheck.RunDescription,
                        RunCalculationType = fatigueCheck.RunCalculationType,
                        SnCurveLibrary = snCurveLibrary,
                        UnitAdapter = unitAdapter,
                        Strategy = CreateHotspotFatigueStrategy(fatigueCheck.RunCalculationType)
                    };
                default:
                    return null;
            }
        }

        /// <summary>
        /// Maps the <see cref="RunCalculationType"/> parsed from the JNL
        /// to the matching <see cref="IHotspotFatigueStrategy"/>.
        /// </summary>
        private static IHotspotFatigueStrategy CreateHotspotFatigueStrategy(RunCalculationType calculationType)
            => calculationType switch
            {
                RunCalculationType.HotspotFatigueCheckPlate         => new HotspotPlateFatigueStrategy(),
                RunCalculationType.HotspotFatigueCheckPlateMultiDir => new HotspotPlateMultiDirFatigueStrategy(),
                RunCalculationType.HotspotMultiaxial    => new HotspotMultiaxialFatigueStrategy(),
                _ => throw new ArgumentOutOfRangeException(
                        nameof(calculationType), calculationType,
                        "No hotspot fatigue strategy for the given calculation type."),
            };

        /// <summary>
        /// The switch runs when the iterator is enumerated, just before its single null is yielded.
        /// Create directives of other types change nothing.
        /// </summary>
        private IEnumerable<IAnalysisNetworkNode?> ParseCreateCommand(Create createCommand)
        {
            switch (createCommand.Directive)
            {
                case FatigueCheckPoints fatigueCheckPoints:
                    // The directive is parsed into a specification first, then normalised and
                    // stored by AddCheckPointSpecification.
                    AddCheckPointSpecification(ParseFatigueCheckPointsDirective(fatigueCheckPoints));
                    break;

                case WeldNormalLineDefinitionDirective wnl:
                    // The indexer overwrites an existing definition with the same name, ignoring
                    // case, rather than throwing.
                    weldNormalLineDefinitions[wnl.Name] = wnl;
                    break;

                case ElementScreeningCheckpointSetDefinitionDirective csSet:
                    // A set can be created after the set directive that names it, as long as both
                    // come before the element RUN that resolves it.
                    checkpointSetDefinitions[csSet.Name] = csSet;
                    break;
            }

            yield return null;
        }

        private void AddCheckPointSpecification(FatigueCheckPointSpecificationSestra cp)
        {
            // For the global-on-plate, global-in-plate, in-plane and shear-and-torsion checks, the
            // parsed side is overridden to Auto.
            if (cp.ElementCheck is SesamFatigueElementCheck.GlobalOnPlate or SesamFatigueElementCheck.GlobalInPlate or SesamFatigueElementCheck.InPlane or SesamFatigueElementCheck.ShearAndTorsion)
                cp.CheckPointSide = SesamFatigueCheckPointSide.Auto;

            // Every specification is kept, whatever its type.
            checkPointSpecs.Add(cp);

            // Only Line specifications, which come from element checks, become current; hotspot
            // and manual ones are stored but do not replace it.
            if (cp.CheckPointType == SesamFatigueCheckPointType.Line)
                currentElementCheckPointSpecification = cp;
        }

        /// <summary>
        /// An element check becomes a Line specification with its check and side mapped; a hotspot
        /// check becomes Point and anything else Manual. Non-element checks get ForElementScreening
        /// and the Auto side.
        /// </summary>
        private FatigueCheckPointSpecificationSestra ParseFatigueCheckPointsDirective(
            FatigueCheckPoints fatigueCheckPoints) => new FatigueCheckPointSpecificationSestra
            {
                CheckPointType = fatigueCheckPoints.CheckPoints switch
                {
                    ElementCheck => SesamFatigueCheckPointType.Line,
                    HotspotCheck => SesamFatigueCheckPointType.Point,
                    _ => SesamFatigueCheckPointType.Manual
                },
                ElementCheck = fatigueCheckPoints.CheckPoints is ElementCheck elementCheck
                    ? ToElementCheck(elementCheck.ElementCheckType)
                    : SesamFatigueElementCheck.ForElementScreening,
                CheckPointSide = fatigueCheckPoints.CheckPoints is ElementCheck elementCheck2
                    ? ToCheckPointSide(elementCheck2.CheckPointsSelectionType)
                    : SesamFatigueCheckPointSide.Auto
            };

        // The JNL's element check points and sides, as the capacity model names them.
        private static SesamFatigueElementCheck ToElementCheck(ElementCheckType type) => type switch
        {
            ElementCheckType.ElementStressPoints => SesamFatigueElementCheck.ElementStress,
            ElementCheckType.ElementSurfaces => SesamFatigueElementCheck.ElementSurfaceStress,
            ElementCheckType.ElementCorners => SesamFatigueElementCheck.NodalElementStress,
            ElementCheckType.CentreStressPoints => SesamFatigueElementCheck.CentreElementStress,
            ElementCheckType.CentreSurfacePoints => SesamFatigueElementCheck.CentreElementSurfaceStress,
            ElementCheckType.ElementMiddlePlane => SesamFatigueElementCheck.MiddlePlaneElementStress,
            ElementCheckType.ElementMembrane => SesamFatigueElementCheck.MiddlePlaneElementSurfaceStress,
            ElementCheckType.CentroidElement => SesamFatigueElementCheck.CentroidalElementStress,
            ElementCheckType.CentroidMembrane => SesamFatigueElementCheck.CentroidalElementSurfaceStress,
            _ => SesamFatigueElementCheck.ForElementScreening
        };

        /// <summary>
        /// Selection types not listed fall back to Auto, the same side that non-element checks
        /// receive.
        /// </summary>
        private static SesamFatigueCheckPointSide ToCheckPointSide(CheckPointsSelectionType type) => type switch
        {
            CheckPointsSelectionType.BothSide => SesamFatigueCheckPointSide.Both,
            CheckPointsSelectionType.NegativeZSide => SesamFatigueCheckPointSide.NegativeZ,
            CheckPointsSelectionType.MiddleSide => SesamFatigueCheckPointSide.MiddlePlane,
            CheckPointsSelectionType.PositiveZSide => SesamFatigueCheckPointSide.PositiveZ,
            _ => SesamFatigueCheckPointSide.Auto
        };
    }
}
