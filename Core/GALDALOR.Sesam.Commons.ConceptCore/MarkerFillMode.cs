/*
 * Whether a marker is drawn filled or as a hollow outline.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

public enum MarkerFillMode
{
    Fill,
    Hollow
}
