/*
 * Marker shapes; None is first, so it is the enum default.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

public enum MarkerType
{
    None,
    Circle,
    Square,
    Diamond,
    Triangle
}
