/*
 * Runner variant whose listener factory gives no summary-result listener. GetSestraListener
 * returns null for any pipeline, element selection, element types, disk-caching flag or working
 * directory.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MELVENIX.Sesam.Core.Sestra.API.Utilities;
using OBBEBEX.Sestra.API;
using OBBEBEX.Sestra.API.PostProcessing;
using OBBEBEX.Sestra.API.PostProcessing.Resolve;
using OBBEBEX.Sestra.API.PostProcessing.Resolve.Output;
using OBBEBEX.Sestra.API.PostProcessing.Resolve.Pipeline;
using OBBEBEX.Sestra.API.PostProcessing.Resolve.Utilities;
using OBBEBEX.Sestra.API.SifApi;
using OBBEBEX.Sestra.API.SifApiOnJson;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Core.Sestra.API;

/// <summary>
/// Everything else comes from SestraRunner, because the listener lookup is the only member
/// overridden here.
/// </summary>
public class SestraDisplacementCacheRunner : SestraRunner
{
	protected override ISestraSummaryResultListenerN? GetSestraListener(IPostProcessingPipeline pipeline, IEnumerable<int> selectedElements, IEnumerable<SesamFiniteElementType> validElementTypes, bool cacheDisplacementsOnDisk, string? workingDirectory = null)
	{
		return null;
	}
}
