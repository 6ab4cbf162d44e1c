/*
 * Immutable message record pairing a source IConcept with the ViewSetting it targets.
 */
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public record Invalidate3DViewMessage(IConcept Source, ViewSetting TargetView);
