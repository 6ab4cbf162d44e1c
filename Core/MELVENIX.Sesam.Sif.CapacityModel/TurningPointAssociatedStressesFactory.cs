/*
 * Creates single-turning-point stress records, with given index, counted stress and envelope, or
 * creates empty two-point holders behind their interfaces.
 */
namespace MELVENIX.Sesam.Sif.CapacityModel;

using MELVENIX.Sesam.SifApi.CapacityModel;

public static class TurningPointAssociatedStressesFactory
{
    public static ITurningPointAssociatedStresses Create(int turningPointIndex, double countedStress, double minStress, double maxStress)
    {
        return new TurningPointAssociatedStresses(turningPointIndex, countedStress, minStress, maxStress);
    }

    public static ITwoTurningPointAssociatedStresses Create()
    {
        return new TwoTurningPointAssociatedStresses();
    }
}
