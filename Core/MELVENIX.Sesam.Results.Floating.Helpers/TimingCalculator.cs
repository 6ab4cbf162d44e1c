namespace MELVENIX.Sesam.Results.Floating.Helpers;

	/// <summary>
	/// A class that calculates the time based on the SimulationLength, FatigueStartTime and FatigueStopTime
	/// </summary>
	public static class TimingCalculator
	{
		/// <summary>
		/// Returns the duration of the time span in the simulation in which fatigue occurs
		/// </summary>
		/// <param name="simulationLength">The simulation length in [s]</param>
		/// <param name="fatigueStartTime">The fatigue start time in [s]</param>
		/// <param name="fatigueStopTime">The fatigue stop time in [s]</param>
		public static double GetRealSimulationLength(double simulationLength, double fatigueStartTime, double fatigueStopTime)
		{
			// If fatigue starts at or after the simulation end, the whole simulation length is
			// returned without subtracting the start time.
			if (fatigueStartTime >= simulationLength)
			{
				// The fatigue does not start within the simulation
				return GetFatigueEndValue(simulationLength, fatigueStartTime, fatigueStopTime);
			}

			// Example: length 3600, start 600, stop 0 gives 3600 - 600 = 3000. With stop 1800 it
			// gives 1200.
			return GetFatigueEndValue(simulationLength, fatigueStartTime, fatigueStopTime) - fatigueStartTime;
		}

		private static double GetFatigueEndValue(double simulationLength, double fatigueStartTime, double fatigueStopTime)
		{
			try
			{
				// A stop time of zero, or one not after the start, means the window runs to the
				// simulation end. A stop time beyond the simulation length is returned as given,
				// not clamped.
				return MathHelper.NearlyEqual(fatigueStopTime, 0) || fatigueStartTime >= fatigueStopTime || fatigueStartTime >= simulationLength
					? simulationLength
					: fatigueStopTime;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// Translates the time
		/// </summary>
		/// <param name="timeStart">Start time corresponds to load case number 'lcStart'</param>
		/// <param name="timeEnd">End time corresponds to load case number 'lcEnd'</param>
		/// <param name="lcStart">Start load case number</param>
		/// <param name="lcEnd">End load case number</param>
		/// <param name="targetTime">Target time to translate to load case number</param>
		/// <returns>Generated load case number based on translated time</returns>
		public static int TimeTranslatesToLoadCaseNumber(double timeStart, double timeEnd,
			int lcStart, int lcEnd,
			double targetTime)
		{
			// Reversed time or load case ranges fall back to load case 1, not to lcStart.
			if (timeStart > timeEnd)
			{
				return 1;
			}
			if (lcStart > lcEnd)
			{
				return 1;
			}
			if (targetTime <= timeStart)
			{
				// if target time is before start time 
				return lcStart;
			}

			if (timeEnd <= targetTime)
			{
				// if target time is after end time
				return lcEnd;
			}

			var duration = timeEnd - timeStart;
			var numberOfSteps = lcEnd - lcStart;

			// Linear interpolation rounded half away from zero. Example: times 0 to 100 and cases
			// 1 to 11, with target 25, give 2.5 rounded to 3, plus 1, which is 4.
			return (int)Math.Round(((targetTime - timeStart) / duration) * numberOfSteps, MidpointRounding.AwayFromZero) + lcStart;
		}
	}
