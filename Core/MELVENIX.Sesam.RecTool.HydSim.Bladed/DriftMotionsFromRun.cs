/*
 * Reads the WASIM global position corrections (x, y and rotation about z) from a Bladed run as a
 * six-degree-of-freedom drift motion signal. The constructor copies the three float series and
 * takes the time grid from the x variable. Create wraps the constructor and returns null when the
 * data is missing or all constant. Initialize must run before GetSignal: it keeps the samples
 * inside a time window and fills the other three degrees of freedom with zeros. Until then the
 * time getters describe the full run.
 */
extern alias calcresults;
using Run = calcresults::Run;
using Variable1D_Float32 = calcresults::Variable1D_Float32;
using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.Parsers;
using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.RecTool.HydSim.Bladed;

public class DriftMotionsFromRun : ITimeDomainSignal, IInitializableSignal
{
    private readonly string WASIM_GLOBAL_POS_GROUP = "Hydrodynamic body global position corrections WASIM";
    private readonly string X_POS_VAR_NAME = "Hydrodynamic body global position corrections WASIM x-position";
    private readonly string Y_POS_VAR_NAME = "Hydrodynamic body global position corrections WASIM y-position";
    private readonly string RZ_VAR_NAME = "Hydrodynamic body global position corrections WASIM angular position about z";

    // The raw data
    private readonly double[][] displacements = new double[6][];

    // The lengths of the arrays
    private int numOfPointsInRun;

    // The time parameters of this Signal.
    private double startTimeInRun;
    /// <summary>
    /// Taken from the first two time values of the x variable and then used as a constant step for
    /// every sample index.
    /// </summary>
    private double stepValue;
    private double endTimeInRun;
    private readonly float[] xPosVar;
    private readonly float[] yPosVar;
    private readonly float[] rzPosVar;
    private double[]? filteredTimes;

    public static DriftMotionsFromRun? Create (Run run, ILogger? logger)
    {
        try
        {
            var driftMotions = new DriftMotionsFromRun (run);
            float[] xSignal = driftMotions.xPosVar;
            float[] ySignal = driftMotions.yPosVar;
            float[] rzSignal = driftMotions.rzPosVar;
            // If any of the three series is empty, the constancy check is skipped and the object
            // is returned as is.
            if (ySignal.Length > 0 && xSignal.Length > 0 && rzSignal.Length > 0)
            {
                double tol = 1e-5;
                // Each sample is compared with the first sample of its own series within 1e-5.
                // Drift motion is dropped only when all three series are constant; a single
                // varying series keeps all three.
                if (xSignal.All (v => MathUtilities.AlmostEqual (v, xSignal[0], tol))
                    && ySignal.All (v => MathUtilities.AlmostEqual (v, ySignal[0], tol))
                    && rzSignal.All (v => MathUtilities.AlmostEqual (v, rzSignal[0], tol)))
                {
                    logger?.LogInformation ("Drift motions detected in Bladed results run folder, but not included as they are constant valued.");
                    return null;
                }
            }
            return driftMotions;
        }
        catch (ApplicationException e)
        {
            logger?.LogInformation ("No drift motions detected in Bladed results run folder: " + e.Message);
            return null;
        }
    }

    public DriftMotionsFromRun (Run run)
    {
        if (run == null)
        {
            throw new ApplicationException ("There are no runs in the Bladed results.");
        }

        // The group is checked before the individual variables, so the message tells a missing
        // group apart from missing variables.
        if (run.GetGroup (WASIM_GLOBAL_POS_GROUP) == null)
        {
            throw new ApplicationException ($"Group {WASIM_GLOBAL_POS_GROUP} not present in the Bladed run.");
        }

        bool containsX = run.ContainsVariable1D (X_POS_VAR_NAME);
        bool containsY = run.ContainsVariable1D (Y_POS_VAR_NAME);
        bool containsRz = run.ContainsVariable1D (RZ_VAR_NAME);
        if (!containsX || !containsY || !containsRz)
        {
            throw new ApplicationException ($"'{X_POS_VAR_NAME}', '{Y_POS_VAR_NAME}', or '{RZ_VAR_NAME}' do not exist.");
        }

        var xVar = run.GetVariable1D_Float32 (X_POS_VAR_NAME);
        xPosVar = xVar.GetData ().ToArray ();
        yPosVar = run.GetVariable1D_Float32 (Y_POS_VAR_NAME).GetData ().ToArray ();
        rzPosVar = run.GetVariable1D_Float32 (RZ_VAR_NAME).GetData ().ToArray ();

        // The x variable's independent variable defines the time grid for all three series.
        SetSimulationStepsFromVariable (xVar);
    }

    private void SetSimulationStepsFromVariable (Variable1D_Float32 xPosVar)
    {
        Variable1D_Float32 variable1D = xPosVar;
        VectorOfDouble valuesAsNumber = variable1D.GetIndependentVariable ().GetValuesAsNumber ();
        numOfPointsInRun = (int)variable1D.DataPointCount;
        startTimeInRun = valuesAsNumber.First ();
        // Needs at least two time values.
        stepValue = valuesAsNumber[1] - valuesAsNumber[0];
        endTimeInRun = valuesAsNumber.Last ();
    }

    public double GetDeltaT () => stepValue;

    /// <summary>
    /// Before Initialize, these getters report the whole run; afterwards they report the bounds of
    /// the kept window.
    /// </summary>
    public double GetFinalTime () => filteredTimes?.Last () ?? endTimeInRun;

    public double GetInitialTime () => filteredTimes?.First () ?? startTimeInRun;

    public int GetNumberOfTimeInstants ()
    {
        return (filteredTimes == null) ? numOfPointsInRun : filteredTimes.Length;
    }

    public IEnumerable<double> GetSignal (int zeroIndexDof)
    {
        // Any index 0 to 5 is null until Initialize has run.
        if (displacements[zeroIndexDof] == null)
        {
            throw new ApplicationException ("Signal needs to be Initialized before accessing the data.");
        }
        return displacements[zeroIndexDof];
    }

    public IEnumerable<double> GetSignal () => throw new NotSupportedException ("A drift motion signal must be accessed per degree of freedom.");

    public void Initialize (double ignoreTimesSmallerThan, double ignoreTimesLargerThan)
    {
        // Times are rebuilt as start + i * step, not read back from the run, and both bounds are
        // inclusive. For example, with start 0, step 0.05 and window [10, 20], indices 200 to 400
        // are kept, giving 201 samples. A later call replaces all arrays.
        int[] timeInds = [.. Enumerable.Range (0, xPosVar.Count ())
                     .Where (i => startTimeInRun + i * stepValue >= ignoreTimesSmallerThan &&
                                  startTimeInRun + i * stepValue <= ignoreTimesLargerThan)];
        filteredTimes = timeInds.Select (i => startTimeInRun + i * stepValue).ToArray ();
        displacements[0] = [.. timeInds.Select (i => (double)xPosVar[i])];
        displacements[1] = [.. timeInds.Select (i => (double)yPosVar[i])];
        displacements[5] = [.. timeInds.Select (i => (double)rzPosVar[i])];
        // Heave, roll and pitch are zeros, and one array object is shared by all three.
        double[] data = new double[displacements[5].Length];
        displacements[2] = data;
        displacements[3] = data;
        displacements[4] = data;
    }

    public bool IsMotionDisplacement() => true;

    public bool IsWaveElevation() => false;
}
