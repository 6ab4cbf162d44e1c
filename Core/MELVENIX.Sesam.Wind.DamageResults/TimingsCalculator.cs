/*
 * Turns fatigue start and stop times into an effective end time and duration, and maps a time
 * linearly onto a load case number within a range.
 */
using System;

namespace MELVENIX.Sesam.Wind.DamageResults
{
    public static class TimingsCalculator
    {
        /// <summary>
        /// Length 600, start 100 and stop 0 give an end of 600 and a duration of 500; a start at or
        /// past the length gives the full 600.
        /// </summary>
        public static double GetRealSimulationLength(double simulationLength, double fatigueStartTime, double fatigueStopTime)
        {
            if (fatigueStartTime >= simulationLength)
            {
                return GetFatigueEndValue(simulationLength, fatigueStartTime, fatigueStopTime);
            }
            return GetFatigueEndValue(simulationLength, fatigueStartTime, fatigueStopTime) - fatigueStartTime;
        }

        /// <summary>
        /// A stop of about zero, a stop not after the start, or a start at or past the length all
        /// select the whole simulation.
        /// </summary>
        public static double GetFatigueEndValue(double simulationLength, double fatigueStartTime, double fatigueStopTime)
        {
            try
            {
                if (MathBasics.NearlyEqual(fatigueStopTime, 0) || fatigueStartTime >= fatigueStopTime || fatigueStartTime >= simulationLength)
                {
                    return simulationLength;
                }
                return fatigueStopTime;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Inverted ranges return 1, and targets outside the time range clamp to the end load
        /// cases. Times 0 to 600 with load cases 1 to 11 and target 300 give 300/600*10 = 5, plus
        /// 1, so 6.
        /// </summary>
        public static int TimeTranslatesToLoadCaseNumber(double timeStart, double timeEnd, int lcStart, int lcEnd, double targetTime)
        {
            if (timeStart > timeEnd || lcStart > lcEnd)
            {
                return 1;
            }

            if (targetTime <= timeStart)
            {
                return lcStart;
            }

            if (timeEnd <= targetTime)
            {
                return lcEnd;
            }

            double lengthTime = timeEnd - timeStart;

            int numberOfLoadCases = lcEnd - lcStart;

            return (int)Math.Round((targetTime - timeStart) / lengthTime * numberOfLoadCases, MidpointRounding.AwayFromZero) + lcStart;
        }
    }
}
