/*
 * Delegate types for one- and two-variable integrands used by IntegrationRulesBeam.
 */
namespace MELVENIX.Sesam.Sif.FiniteElement.NumInt;

public delegate double Function1D(double x);
public delegate double Function2D(double x, double y);
