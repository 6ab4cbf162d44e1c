/*
 * Stresses tied to one turning point: its index, a counted stress, a min/max pair and a separate
 * right-side min/max pair. Update and Set methods change the pair, and a right-side variant
 * changes the right pair; the interface does not define how Update and Set differ.
 */
namespace MELVENIX.Sesam.SifApi.CapacityModel;

public interface ITurningPointAssociatedStresses
{
    int TurningPointIndex { get; }

    double CountedStress { get; }

    double MinStress { get; }

    double MaxStress { get; }

    double RightMinStress { get; }

    double RightMaxStress { get; }

    /// <summary>
    /// The crossing flag and its stress level are the only settable properties here, so callers can
    /// record a crossing directly.
    /// </summary>
    bool RightUpDownCrossingWasMet { get; set; }

    double RightUpDownCrossingStressLevel { get; set; }

    void UpdateTurningPointIndex(int turningPointIndex);

    void UpdateStresses(double minStress, double maxStress);

    void SetStresses(double minStress, double maxStress);

    void UpdateRightStresses(double minStress, double maxStress);
}
