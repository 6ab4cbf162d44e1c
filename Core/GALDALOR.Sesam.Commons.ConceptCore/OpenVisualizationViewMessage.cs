/*
 * Immutable message record carrying a ViewSetting; IsUserInitiated is false unless a caller passes
 * true.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

public record OpenVisualizationViewMessage(ViewSetting ViewSetting, bool IsUserInitiated = false);
