using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.FiniteElement;

/// <summary>
/// Represents a curved three-dimensional beam element used in finite element analysis. Extends the base class to
/// support beam-specific stress and force component specifications.
/// </summary>
/// <remarks>SesamCoreElementBeamCurved provides access to stress and force components relevant for curved beam
/// analysis, including those in planar, normal, shear, and torsional directions. It is typically used when modeling
/// structures with curvature in one plane, such as arches or curved members in frameworks.</remarks>
public class SesamCoreElementBeamCurved : SesamCoreElement
{
  /// <inheritdoc />
  public SesamCoreElementBeamCurved(SesamFiniteElementType elementType, List<Point> nodeCoordinates, SesamCoreContext sesamCoreContext) : base(elementType, nodeCoordinates, null, false, sesamCoreContext)
  { }

  /// <inheritdoc />
  public override RdstressCompRef[] StressComponentSpecification() =>
  [
    RdstressCompRef.BeamCurved_planeStressInPlaneBend,
    RdstressCompRef.BeamCurved_planeStressLateralBend,
    RdstressCompRef.BeamCurved_planeMaxshearPlaneBend
  ];

  /// <inheritdoc />
  public override RdforcesCompRef[] ForceComponentSpecification() =>
  [
    RdforcesCompRef.BeamCurved_normalForce,
    RdforcesCompRef.BeamCurved_shearForceInPlane,
    RdforcesCompRef.BeamCurved_shearForceNormalToPlane,
    RdforcesCompRef.BeamCurved_torsionalMomentInPlane,
    RdforcesCompRef.BeamCurved_momentNormalToPlane,
    RdforcesCompRef.BeamCurved_momentInPlane
  ];
}
