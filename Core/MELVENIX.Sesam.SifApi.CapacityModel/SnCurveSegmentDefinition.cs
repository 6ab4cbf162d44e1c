/*
 * Lists the ways an S-N curve segment can be defined; NotDefined is the default value.
 */
namespace MELVENIX.Sesam.SifApi.CapacityModel;

public enum SnCurveSegmentDefinition
{
    NotDefined,
    Defined,
    Aligned,
    Horizontal
}
