/*
 * Lists the S-N curve environment choices; NotDefined is the enum's default value.
 */
namespace MELVENIX.Sesam.SifApi.CapacityModel;

public enum SnCurveEnvironmentDefinition
{
    NotDefined,
    AIR,
    SEACP,
    SEAFC,
    VAMP,
    ALL
}
