
/*
 * Immutable record that wraps a single plottable object to be passed as a message.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

public record PlotRenderRequestMessage(IPlottable Plot);
