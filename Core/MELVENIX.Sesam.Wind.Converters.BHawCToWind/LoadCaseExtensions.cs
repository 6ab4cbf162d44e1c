/*
 * Compares load case values with integers parsed from wind file names. Each delta rounds the load
 * case value half away from zero and returns the absolute integer difference. Directions are first
 * mirrored into the file names' convention.
 */
using System;

namespace MELVENIX.Sesam.Wind.Converters.BHawCToWind;

public static class LoadCaseExtensions
{
    public static int GetWaveSeedDelta(double loadCaseWaveSeed, int waveSeed)
    {
        return Math.Abs(waveSeed - loadCaseWaveSeed.ToInt());
    }

    public static int GetYawErrorDelta(double loadCaseYawError, int yawError)
    {
        return Math.Abs(yawError - loadCaseYawError.ToInt());
    }

    public static int GetWindDirectionDelta(double loadCaseWindDirection, int windDir)
    {
        return Math.Abs(windDir - loadCaseWindDirection.ToBHawCDirection().ToInt());
    }

    public static int GetWaveDirectionDelta(double loadCaseMainWaveDirection, int waveDir)
    {
        return Math.Abs(waveDir - loadCaseMainWaveDirection.ToBHawCDirection().ToInt());
    }

    internal static double ToBHawCDirection(this double sesamWaveDirection)
    {
        // Mirrors the angle and wraps it into [0, 360): 90 gives 270, 0 gives 0, and 450 gives
        // 270.
        var bhawcValue = (360.0 - sesamWaveDirection) % 360.0;
        if (bhawcValue < 0.0)
        {
            bhawcValue += 360.0;
        }

        return bhawcValue;
    }

    public static int GetWindSpeedDelta(double loadCaseWindSpeed, int meanWindSpeed)
    {
        return Math.Abs(meanWindSpeed - loadCaseWindSpeed.ToInt());
    }

    private static int ToInt(this double dValue)
    {
        // 2.5 rounds to 3 and -2.5 rounds to -3.
        return (int)Math.Round(dValue, MidpointRounding.AwayFromZero);
    }
}
