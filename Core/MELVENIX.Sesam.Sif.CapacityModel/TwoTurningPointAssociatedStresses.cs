/*
 * Holds private copies of two turning points (a current one and the last one), taking only their
 * index and main min/max envelope, and derives an envelope from them. SetTurningPoints must be
 * called first. Before that, DataNotSet is true and both copies hold zero envelopes. The derived
 * MinStress and MaxStress change only when one of the MaxMin methods is called.
 */
namespace MELVENIX.Sesam.Sif.CapacityModel;

using System;
using MELVENIX.Sesam.SifApi.CapacityModel;
public class TwoTurningPointAssociatedStresses : ITwoTurningPointAssociatedStresses
{
    private readonly ITurningPointAssociatedStresses _turningPoint;
    private readonly ITurningPointAssociatedStresses _lastTurningPoint;

    public TwoTurningPointAssociatedStresses()
    {
        DataNotSet = true;
        _turningPoint = new TurningPointAssociatedStresses();
        _lastTurningPoint = new TurningPointAssociatedStresses();
    }

    public double MinStress { get; private set; }
    public double MaxStress { get; private set; }
    public bool DataNotSet { get; private set; }

    public void SetTurningPoints(ITurningPointAssociatedStresses turningPoint, ITurningPointAssociatedStresses lastTurningPoint)
    {
        DataNotSet = false;
        _turningPoint.UpdateTurningPointIndex(turningPoint.TurningPointIndex);
        // Values are copied into owned instances, so later changes to the passed-in records do not
        // affect this holder. Counted stress and right-hand envelopes are not copied.
        _turningPoint.SetStresses(turningPoint.MinStress, turningPoint.MaxStress);
        _lastTurningPoint.UpdateTurningPointIndex(lastTurningPoint.TurningPointIndex);
        _lastTurningPoint.SetStresses(lastTurningPoint.MinStress, lastTurningPoint.MaxStress);
    }

    public void MaxMinOfLastTwoPoints()
    {
        // Example: envelopes [1, 4] and [-2, 3] give MinStress -2 and MaxStress 4.
        MinStress = Math.Min(_turningPoint.MinStress, _lastTurningPoint.MinStress);
        MaxStress = Math.Max(_turningPoint.MaxStress, _lastTurningPoint.MaxStress);
    }
    public void MaxMinOfLastPoint()
    {
        MinStress = _lastTurningPoint.MinStress;
        MaxStress = _lastTurningPoint.MaxStress;
    }
}
