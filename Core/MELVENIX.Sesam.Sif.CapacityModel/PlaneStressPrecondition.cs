using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Asserts that an element is already reduced to a plane-stress state before running the
/// material fatigue strategy. The check is purely count-based: plane stress means at most
/// 3 hot-spot stress components (membrane ×2 + in-plane shear).
/// </summary>
public sealed class PlaneStressPrecondition : IStrategyPrecondition
{
  public const int MaxPlaneStressComponents = 3;

  public void Validate(StrategyValidationContext context)
  {
    // The check only compares counts. Any element with four or more components is rejected,
    // whatever those components are.
    if (context.NumberOfStressComponents > MaxPlaneStressComponents)
    {
      throw new InvalidOperationException(
        $"Strategy requires a plane-stress state (at most {MaxPlaneStressComponents} stress components), " +
        $"but received {context.NumberOfStressComponents} components for element type '{context.ElementType}'. " +
        $"Thick shell elements must be reduced to plane stress before strategy processing.");
    }
  }
}
