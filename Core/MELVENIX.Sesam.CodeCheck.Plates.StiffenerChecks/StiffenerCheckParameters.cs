namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;

/// <summary>
/// Torsional buckling of a stiffener: the reduced slenderness λT and the torsional buckling
/// strength fT (fy when λT is 0.6 or less).
/// </summary>
public sealed record TorsionalBucklingParameters(double ReducedTorsionalStrength, double StiffenerTorsionalBuckling);

/// <summary>
/// The resistances of a stiffener with its effective plate: axial NRd = Ae·fy/γM, axial with the
/// characteristic buckling strength on the stiffener side NksRd and the plate side NkpRd,
/// stiffener-side moments with fr for lk = 0.4·l (Ms1Rd) and 0.8·l (Ms2Rd), the stiffener and
/// plate side moments MstRd = Wes·fy/γM and MpRd = Wep·fy/γM, and the Euler load NE.
/// </summary>
public sealed record StiffenerResistanceParameters(double NRd, double NksRd, double NkpRd, double Ms1Rd, double Ms2Rd, double MstRd, double MpRd, double NE);

/// <summary>The design shear force of a laterally loaded stiffener and its shear resistance.</summary>
public sealed record StiffenerShearCheckParameters(double DesignShearForce, double DesignShearResistance);
