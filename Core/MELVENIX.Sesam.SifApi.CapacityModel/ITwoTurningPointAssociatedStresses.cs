/*
 * Holds a min/max stress pair built from two turning points given to SetTurningPoints. DataNotSet
 * signals that no pair is held, and the two MaxMin methods take the pair from both points or from
 * only the last point.
 */
namespace MELVENIX.Sesam.SifApi.CapacityModel;

public interface ITwoTurningPointAssociatedStresses
{
    double MinStress { get; }
    double MaxStress { get; }

    bool DataNotSet { get; }

    void SetTurningPoints(ITurningPointAssociatedStresses turningPoint,
        ITurningPointAssociatedStresses lastTurningPoint);

    void MaxMinOfLastTwoPoints();

    void MaxMinOfLastPoint();
}
