/*
 * Immutable X, Y, Z position that locates a hot spot property in reports.
 */
namespace MELVENIX.Sesam.Insight.Integrator.HotSpotCheck;

public record Coordinate3D(double X, double Y, double Z);
