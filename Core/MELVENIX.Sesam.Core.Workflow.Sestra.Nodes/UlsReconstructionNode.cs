/*
 * Reconstructs displacements for a ULS run, in parallel when the degree of parallelism exceeds 1.
 * For each input it builds a constructor from the factory with a completion that depends on
 * RunFromResultsOnDisk.
 */
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Sif.Json;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

public class UlsReconstructionNode : ReconstructionNode<UlsReconstructionInput>
{
    private readonly List<EntSGCMn> capacityModels;
    private readonly UlsAnalysisOptions analysisOptions;

    public UlsReconstructionNode(
        IDisplacementSourceFactory displacementSourceFactory,
        IEnumerable<EntSGCMn> capacityModels,
        UlsAnalysisOptions analysisOptions
    )
        : base(displacementSourceFactory, analysisOptions.DegreeOfParallelism > 1)
    {
        this.analysisOptions = analysisOptions;
        // Copies the capacity models once, so the source sequence is enumerated only at
        // construction.
        this.capacityModels = capacityModels.ToList();
    }

    protected override IDisplacementConstructor GetReconstructor(UlsReconstructionInput input)
    {
        var sestraCompletion = GetSestraCompletion(input, Pipeline);
        return DisplacementSourceFactory.CreateConstructor(input, sestraCompletion, Pipeline);
    }

    private ISestraElementCompletion GetSestraCompletion(
        UlsReconstructionInput input,
        IPostProcessingPipeline pipeline
    )
    {
        // Results read from disk use the result-case completion; otherwise capacity models drive
        // the completion.
        if (analysisOptions.RunFromResultsOnDisk)
            return new ResultCaseDisplacementInstanceAndCompletion(pipeline);
        return new UlsCapacityModelCompletion(pipeline, capacityModels);
    }
}
