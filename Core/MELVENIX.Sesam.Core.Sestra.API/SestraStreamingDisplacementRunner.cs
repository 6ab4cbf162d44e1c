using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using System.Collections.Generic;
using System.Linq;
using OBBEBEX.Sestra.API;

namespace MELVENIX.Sesam.Core.Sestra.API;

/// <summary>
/// Utility class to run SESTRA displacement analysis with streaming results.
/// </summary>
public class SestraStreamingDisplacementRunner : SestraRunner
{
    /// <summary>
    /// Passes displacementCompletion on to the base runner, and GetSestraListener hands it to every
    /// listener it creates.
    /// </summary>
    public SestraStreamingDisplacementRunner(IPostProcessingPipeline pipeline, ISestraElementCompletion displacementCompletion)
        : base(pipeline, displacementCompletion)
    {
    }

    /// <summary>
    /// Creates the <see cref="ISestraSummaryResultListenerN"/> to be used in the SESTRA analysis.
    /// </summary>
    /// <param name="pipeline">The processing pipeline.</param>
    /// <param name="selectedElements">External IDs of the elements to handle.</param>
    /// <param name="validElementTypes">Element types to handle.</param>
    /// <param name="cacheDisplacementsOnDisk">Not used; streaming keeps displacements in memory.</param>
    /// <param name="workingDirectory">Working folder of the displacement cache.</param>
    /// <returns>The SESTRA summary result listener for the given processing pipeline.</returns>
    protected override ISestraSummaryResultListenerN GetSestraListener(IPostProcessingPipeline pipeline, IEnumerable<int> selectedElements, IEnumerable<SesamFiniteElementType> validElementTypes, bool cacheDisplacementsOnDisk, string workingDirectory)
    {
        // The disk-caching flag is ignored; the streaming listener always builds its cache with
        // false.
        return new SestraStreamingDisplacementListener(selectedElements.ToList(), validElementTypes, DisplacementCompletion, workingDirectory);
    }
}
