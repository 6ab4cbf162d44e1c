using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Per-cycle shear-normal ratio strategy: delegates to <see cref="ShearNormalRatioComputer.ComputePerCycle"/>
/// using the sig-xx rainflow cycle counts.
///
/// Requires the rainflow counter pass to have already produced the cycle counts;
/// fails fast with a clear message when that precondition is not met.
/// </summary>
public sealed class PerCycleShearNormalRatioStrategy : IShearNormalRatioStrategy
{
  private readonly int _sigxxCounterIndex;
  private readonly int _tauxyAssociatedRangeIndex;

  public PerCycleShearNormalRatioStrategy(int sigxxCounterIndex, int tauxyAssociatedRangeIndex)
  {
    this._sigxxCounterIndex = sigxxCounterIndex;
    this._tauxyAssociatedRangeIndex = tauxyAssociatedRangeIndex;
  }

  public SortedDictionary<int, ShearNormalRatioResult> Compute(
    SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults,
    List<List<IRainflowCycleCount>>? rainflowCycleCounts)
  {
    // A missing cycle count is reported at once instead of surfacing later as a null dereference
    // inside the computer.
    if (rainflowCycleCounts is null)
    {
      throw new ArgumentNullException(nameof(rainflowCycleCounts),
        "PerCycleShearNormalRatioStrategy requires completed rainflow cycle counts.");
    }

    return ShearNormalRatioComputer.ComputePerCycle(hotSpotFinalResults.Keys, rainflowCycleCounts,
      this._sigxxCounterIndex, this._tauxyAssociatedRangeIndex);
  }
}
