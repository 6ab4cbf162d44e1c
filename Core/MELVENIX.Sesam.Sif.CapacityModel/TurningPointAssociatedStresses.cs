/*
 * Holds, for one turning point, its index, a counted stress and two min/max stress envelopes: a
 * main one and a right-hand one. The main envelope is widened by UpdateStresses and overwritten by
 * SetStresses. The right-hand envelope is widened only by UpdateRightStresses. Each envelope takes
 * the first values it receives as-is and only widens afterwards.
 */
namespace MELVENIX.Sesam.Sif.CapacityModel;

using System;
using MELVENIX.Sesam.SifApi.CapacityModel;

public class TurningPointAssociatedStresses : ITurningPointAssociatedStresses
{
    /// <summary>
    /// These flags let the first update replace the default zeros instead of being compared against
    /// them.
    /// </summary>
    private bool _stressesInitialized;
    private bool _rightStressesInitialized;

    public TurningPointAssociatedStresses()
    {
        _stressesInitialized = false;
        _rightStressesInitialized = false;
        RightUpDownCrossingWasMet = false;
        // -1 marks an instance whose turning point index has not been assigned yet.
        TurningPointIndex = -1;
    }

    public TurningPointAssociatedStresses(int turningPointIndex, double countedStress, double minStress, double maxStress)
    {
        _stressesInitialized = true;
        _rightStressesInitialized = false;
        RightUpDownCrossingWasMet = false;
        TurningPointIndex = turningPointIndex;
        CountedStress = countedStress;
        MinStress = minStress;
        MaxStress = maxStress;
    }

    public int TurningPointIndex { get; private set; }
    public double CountedStress { get; private set; }
    public double MinStress { get; private set; }
    public double MaxStress { get; private set; }
    public double RightMinStress { get; private set; }
    public double RightMaxStress { get; private set; }
    public bool RightUpDownCrossingWasMet { get; set; }
    public double RightUpDownCrossingStressLevel { get; set; }

    public void UpdateTurningPointIndex(int turningPointIndex)
    {
        TurningPointIndex = turningPointIndex;
    }

    public void UpdateStresses(double minStress, double maxStress)
    {
        if (_stressesInitialized)
        {
            // Example: an envelope of [2, 5] updated with (3, 7) becomes [2, 7].
            MinStress = Math.Min(MinStress, minStress);
            MaxStress = Math.Max(MaxStress, maxStress);
        }
        else
        {
            _stressesInitialized = true;
            MinStress = minStress;
            MaxStress = maxStress;
        }
    }

    public void SetStresses(double minStress, double maxStress)
    {
        // Unlike UpdateStresses, this discards any previous envelope. It also marks the envelope
        // as initialized, so later updates widen from these values.
        _stressesInitialized = true;
        MinStress = minStress;
        MaxStress = maxStress;
    }

    public void UpdateRightStresses(double minStress, double maxStress)
    {
        if (_rightStressesInitialized)
        {
            RightMinStress = Math.Min(RightMinStress, minStress);
            RightMaxStress = Math.Max(RightMaxStress, maxStress);
        }
        else
        {
            _rightStressesInitialized = true;
            RightMinStress = minStress;
            RightMaxStress = maxStress;
        }
    }
}
