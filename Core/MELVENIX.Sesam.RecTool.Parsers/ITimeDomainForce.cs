/*
 * Declares contracts for time-series inputs. IInitializableSignal gives the time axis and an
 * Initialize step that takes lower and upper time bounds. The other three interfaces extend it:
 * per-entity force signals, plain signals flagged as motion displacement or wave elevation, and
 * signals that accept a low-pass filter.
 */
using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.Sif;

namespace MELVENIX.Sesam.RecTool.Parsers
{
	public interface ITimeDomainForce : IInitializableSignal
	{
		/// <summary>
		/// A value is addressed by time step, then loaded entity, then degree of freedom within
		/// that entity.
		/// </summary>
		double GetSignal(int timeIndex, int entityIndex, int localDofIndex);
		double[] GetAllDataAtTimestep(int timeIndex);
		int GetNumberOfLoadedEntities();
		int GetNumberOfDofsPerLoadedEntity();
		IEnumerable<int> GetLoadedEntities();
		IEnumerable<double[]> GetCoordinates();
		void SetLoadedEntities(INodeNumberLocator nodeNumberLocator);
	}

	public interface ITimeDomainSignal : IInitializableSignal
	{
		IEnumerable<double> GetSignal(int i);
		IEnumerable<double> GetSignal();
		bool IsMotionDisplacement();
		bool IsWaveElevation();
	}

	public interface IFilterableSignal : IInitializableSignal
	{
		void ApplyLowPassFilter(double cutOffFrequency, WindowFunctionType window, double windowFunctionParameter);
	}

	public interface IInitializableSignal
	{
		double GetInitialTime();
		double GetFinalTime();
		double GetDeltaT();
		int GetNumberOfTimeInstants();
		void Initialize(double ignoreTimesSmallerThan, double ignoreTimesLargerThan);
	}
}
