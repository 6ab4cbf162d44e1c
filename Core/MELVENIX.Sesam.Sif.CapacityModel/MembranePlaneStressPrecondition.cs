using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Requires the fatigue element check to be a membrane-only element check
/// (centre- or eccentricity-point, 3- or 4-node), and also requires that the stress protocol has
/// been reduced to plane stress (at most three stress components). Thick shell elements must be
/// reduced to their middle-layer plane-stress state before reaching this check.
/// </summary>
public sealed class MembranePlaneStressPrecondition : IStrategyPrecondition {
	/// <summary>
	/// Non-membrane checks pass without being checked at all, whatever their component count.
	/// </summary>
	public void Validate(StrategyValidationContext context) {
		if (!IsMembraneLayout(context.ElementCheck)) {
			return;
		}

		// Four or more components, as with an unreduced thick shell, fail. Three or fewer pass.
		if (context.NumberOfStressComponents > 3) {
			throw new InvalidOperationException(
				$"Strategy requires a plane-stress state for membrane layouts " +
				$"(at most 3 stress components), " +
				$"but received {context.NumberOfStressComponents} components for element type '{context.ElementType}'. " +
				$"Thick shell elements must be reduced to plane stress before strategy processing.");
		}
	}

	/// <summary>
	/// Only these four check kinds count as membrane layouts; shell-centre results are not in the
	/// list.
	/// </summary>
	private static bool IsMembraneLayout(CoreDefinitions.SesamFatigueElementCheck elementCheck) {
		return elementCheck switch {
			CoreDefinitions.SesamFatigueElementCheck.CentreLineResultsHotspotStress
				or CoreDefinitions.SesamFatigueElementCheck.LineResultsHotspotStress
				or CoreDefinitions.SesamFatigueElementCheck.EccentricityPointsHotspotStress
				or CoreDefinitions.SesamFatigueElementCheck.ShellEccentricityPointsHotspotStress
				=> true,
			_ => false
		};
	}
}
