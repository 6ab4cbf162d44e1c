/*
 * Runner variant that overrides only the listener factory. GetSestraListener returns
 * default(ISestraSummaryResultListenerN), which is null for an interface type, regardless of the
 * pipeline, selected elements, element types, caching flag or working directory.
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

public class SestraResultCaseCompletionRunner : SestraRunner
{
	/// <summary>
	/// NoInlining keeps the runtime from inlining this method, so it stays as its own frame in
	/// stack traces.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override ISestraSummaryResultListenerN? GetSestraListener(IPostProcessingPipeline pipeline, IEnumerable<int> selectedElements, IEnumerable<SesamFiniteElementType> validElementTypes, bool cacheDisplacementsOnDisk, string? workingDirectory = null)
	{
		return default(ISestraSummaryResultListenerN);
	}
}
