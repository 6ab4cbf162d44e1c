/*
 * Exposes the support structure's six global position and orientation series from one Bladed run
 * as a time-domain displacement signal. The constructor checks that the group and all six
 * variables exist, and throws ApplicationException if any are missing. It takes the time axis from
 * the x-position variable alone. Initialize must run before GetSignal: it trims every series to a
 * time window and stores the results in displacements. After that, the time getters report the
 * trimmed range instead of the full run.
 */
extern alias calcresults;
using Run = calcresults::Run;
using Variable2D_Float32 = calcresults::Variable2D_Float32;
using IndependentVariableId = calcresults::gh.CalcResults.IndependentVariableId;
using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.RecTool.Parsers;

namespace MELVENIX.Sesam.RecTool.HydSim.Bladed
{
    /// <summary>
    /// Signal indices 0 to 5 map to x, y and z position, then rotation about x, y and z, in the
    /// order Initialize fills them.
    /// </summary>
    public class MotionsFromRun : ITimeDomainSignal, IInitializableSignal
    {
        private int numOfPointsInRun;
        private double startTimeInRun;  //Time of first simulation timestep in the results
        private double stepValue;
        private double endTimeInRun;    //Time of last simulation timestep in the results
        private readonly Variable2D_Float32 xPosVar;
        private readonly Variable2D_Float32 yPosVar;
        private readonly Variable2D_Float32 zPosVar;
        private readonly Variable2D_Float32 rxPosVar;
        private readonly Variable2D_Float32 ryPosVar;
        private readonly Variable2D_Float32 rzPosVar;

        /// <summary>
        /// Null until Initialize runs; once set, GetInitialTime, GetFinalTime and
        /// GetNumberOfTimeInstants report the trimmed window instead of the full run.
        /// </summary>
        private double[] filteredTimes;
        /// <summary>
        /// The constructor looks these names up in the run, checking the group before any of the
        /// six variables.
        /// </summary>
        private readonly string WASIM_GLOBAL_POS_GROUP = "Support Structure global positions WASIM";
        private readonly string X_POS_VAR_NAME = "Support Structure global WASIM x-position";
        private readonly string Y_POS_VAR_NAME = "Support Structure global WASIM y-position";
        private readonly string Z_POS_VAR_NAME = "Support Structure global WASIM z-position";
        private readonly string RX_VAR_NAME = "Support Structure global WASIM orientation about x";
        private readonly string RY_VAR_NAME = "Support Structure global WASIM orientation about y";
        private readonly string RZ_VAR_NAME = "Support Structure global WASIM orientation about z";
        /// <summary>
        /// One array per degree of freedom, indexed as GetSignal expects; each slot stays null
        /// until Initialize assigns it.
        /// </summary>
        private readonly double[][] displacements = new double[6][];

        /// <summary>
        /// Construct a <see cref="MotionsFromRun"/> object.
        /// </summary>
        /// <param name="run">The run containing the ground motions.</param>
        public MotionsFromRun(Run run)
        {
            if(run == null)
                throw new ApplicationException("There are no runs in the Bladed results.");

            // The group is checked before the variables, so a missing group is reported as itself
            // rather than as a missing variable.
            if (run.GetGroup(WASIM_GLOBAL_POS_GROUP) == null)
                throw new ApplicationException($"Group {WASIM_GLOBAL_POS_GROUP} not present in the Bladed run."); 

            CheckExistence(run, new[] { X_POS_VAR_NAME, Y_POS_VAR_NAME, Z_POS_VAR_NAME, RX_VAR_NAME, RY_VAR_NAME, RZ_VAR_NAME });

            xPosVar = run.GetVariable2D_Float32(X_POS_VAR_NAME);
            yPosVar = run.GetVariable2D_Float32(Y_POS_VAR_NAME);
            zPosVar = run.GetVariable2D_Float32(Z_POS_VAR_NAME);
            rxPosVar = run.GetVariable2D_Float32(RX_VAR_NAME);
            ryPosVar = run.GetVariable2D_Float32(RY_VAR_NAME);
            rzPosVar = run.GetVariable2D_Float32(RZ_VAR_NAME);

            // Only the x-position axis is read; the other five variables are assumed to share its
            // start, step and length.
            SetSimulationStepsFromVariable(xPosVar);
        }

        private void CheckExistence(Run run, string[] variableNames)
        {
            foreach(var v in variableNames)
            {
                if (!run.ContainsVariable2D(v))
                    throw new ApplicationException($"'{v}' does not exist in the Bladed run file.");
            }
        }

        private void SetSimulationStepsFromVariable(Variable2D_Float32 xPosVar)
        {
            Variable2D_Float32 var = xPosVar;
            // The primary independent variable values are the simulation times.
            VectorOfDouble xValues = var.GetIndependentVariable(IndependentVariableId.Primary).GetValuesAsNumber();

            numOfPointsInRun = (int)var.DataPointCount;
            startTimeInRun = xValues.First();
            // The step comes from the first two samples, so the run needs at least two samples,
            // evenly spaced; Initialize rebuilds every time as start plus index times this step.
            stepValue = xValues[1] - xValues[0];
            endTimeInRun = xValues.Last();
        }

        public double GetDeltaT()
        {
            // Initialize does not change this value; the trimmed window keeps the run's step.
            return stepValue;
        }

        public double GetFinalTime()
        {
            // If the window passed to Initialize matched no sample, filteredTimes is empty and
            // Last throws InvalidOperationException.
            if (filteredTimes != null)
                return filteredTimes.Last();
            return endTimeInRun;
        }

        public double GetInitialTime()
        {
            if (filteredTimes != null)
                return filteredTimes.First();
            return startTimeInRun;
        }

        public int GetNumberOfTimeInstants()
        {
            if (filteredTimes != null)
                return filteredTimes.Length;
            return numOfPointsInRun;
        }

        public IEnumerable<double> GetSignal(int zeroIndexDof)
        {
            if (displacements == null)
                throw new ApplicationException("Signal needs to be Initialized before accessing the data.");
            // A zeroIndexDof outside 0 to 5 throws IndexOutOfRangeException.
            return displacements[zeroIndexDof];
        }

        public IEnumerable<double> GetSignal()
        {
            // Only per-degree-of-freedom access through the indexed overload is supported.
            throw new NotSupportedException();
        }

        public void Initialize(double ignoreTimesSmallerThan, double ignoreTimesLargerThan)
        {
            var allX = this.xPosVar.GetDataForAllIndependentVariableValues();
            var allY = this.yPosVar.GetDataForAllIndependentVariableValues();
            var allZ = this.zPosVar.GetDataForAllIndependentVariableValues();
            var allRX = this.rxPosVar.GetDataForAllIndependentVariableValues();
            var allRY = this.ryPosVar.GetDataForAllIndependentVariableValues();
            var allRZ = this.rzPosVar.GetDataForAllIndependentVariableValues();

            // Each variable must hold exactly one series; the sample count of allX[0] then sets
            // the index range used for all six.
            if (allRX.Count != 1 || allRY.Count != 1 || allRZ.Count != 1 || allX.Count != 1 ||  allY.Count != 1 || allZ.Count != 1)
                throw new ApplicationException($"Number of independent variables must be 1 for rotation variables and for position variables " +
                    $"({X_POS_VAR_NAME}, {Y_POS_VAR_NAME}, {Z_POS_VAR_NAME}, {RX_VAR_NAME}, {RY_VAR_NAME}, {RZ_VAR_NAME}).");

            // Both bounds are inclusive, and times are recomputed from start and step rather than
            // read from the axis. Example: start 0, step 0.5 and window 10 to 20 keep indices 20
            // through 40, which gives 21 instants from 10 to 20.
            bool Condition(int i) => startTimeInRun + (i * stepValue) >= ignoreTimesSmallerThan && startTimeInRun + (i * stepValue) <= ignoreTimesLargerThan;
            var indexValues = Enumerable.Range(0, allX[0].Count).Where(i => Condition(i)).ToArray();

            // One index list drives the times and all six series, which keeps them aligned; float
            // values are widened to double.
            filteredTimes = indexValues.Select(i => startTimeInRun + (i * stepValue)).ToArray();
            displacements[0] = indexValues.Select(i => (double)allX[0][i]).ToArray();
            displacements[1] = indexValues.Select(i => (double)allY[0][i]).ToArray();
            displacements[2] = indexValues.Select(i => (double)allZ[0][i]).ToArray();
            displacements[3] = indexValues.Select(i => (double)allRX[0][i]).ToArray();
            displacements[4] = indexValues.Select(i => (double)allRY[0][i]).ToArray();
            displacements[5] = indexValues.Select(i => (double)allRZ[0][i]).ToArray();
        }

        /// <summary>
        /// Will always return true since the class is used to read displacements.
        /// </summary>
        /// <returns>Always <see langword="true"/>.</returns>
        public bool IsMotionDisplacement()
        {
            return true;
        }

        /// <summary>
        /// Will always return false since the class is used to read displacements, not wave elevations.
        /// </summary>
        /// <returns>Always <see langword="false"/>.</returns>
        public bool IsWaveElevation()
        {
            return false;
        }
    }
}
