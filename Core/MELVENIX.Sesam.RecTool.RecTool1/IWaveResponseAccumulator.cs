/*
 * Declares a disposable accumulator that adds reaction, load-sum, displacement and wave-elevation
 * time series to a caller's list of arrays, three of them scaled by a dynamic load factor.
 */
using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.RecTool.RecTool1;

public interface IWaveResponseAccumulator : IDisposable
{
    void AddResponseReactions(int nodeIndex, List<double[]> timeSeries, double loadFactorDynamic);
    void AddResponseLoadSum(List<double[]> timeSeries, double loadFactorDynamic);
    void AddResponseDisplacement(int nodeIndex, List<double[]> timeSeries, double loadFactorDynamic);
    void AddResponseWaveElevation(List<double[]> timeSeries);
}

/// <summary>
/// Groups a time step index, its time value and the signal arrays for that step.
/// </summary>
public struct TimeStepCsvRecord
{
    public int timeStep;
    public double timeValue;
    public IEnumerable<double[]> signalValue;

}
