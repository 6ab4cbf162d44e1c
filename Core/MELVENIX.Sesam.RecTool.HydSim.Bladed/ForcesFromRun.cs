/*
 * Collects tower member loads and mooring applied forces from a Bladed run into one time-domain
 * force set over a list of positions. The constructor checks both result groups and both position
 * lists, joins tower positions then mooring positions into allPos, and fetches the twelve load
 * variables. Initialize, allowed once, copies the samples inside a time window into a table
 * indexed by time step, with six values per position; GetSignal and GetAllDataAtTimestep read from
 * it. SetLoadedEntities maps every position to a node number through the given locator and must
 * run before GetLoadedEntities.
 */
extern alias calcresults;
using Run = calcresults::Run;
using Variable2D_Float32 = calcresults::Variable2D_Float32;
using MELVENIX.Sesam.RecTool.Parsers;
using MELVENIX.Sesam.RecTool.Sif;

namespace MELVENIX.Sesam.RecTool.HydSim.Bladed;

public class ForcesFromRun : ITimeDomainForce, IInitializableSignal
{
    /// <summary>
    /// Keys expected in the position dictionary built from the .POS file; the constructor requires
    /// both.
    /// </summary>
    public static string MOORINGS_POS = "Moorings";
    public static string TOWER_LOADS_POS = "Tower Loads";
    private readonly string TOWER_MEMBER_LOADS = "Tower member loads: body-fixed coordinates";
    private readonly string MOORING_APPLIED_FORCE = "Mooring applied force: body-fixed coordinates";
    private readonly string TOWER_FX = "Tower Fx";
    private readonly string TOWER_FY = "Tower Fy";
    private readonly string TOWER_FZ = "Tower Fz";
    private readonly string TOWER_MX = "Tower Mx";
    private readonly string TOWER_MY = "Tower My";
    private readonly string TOWER_MZ = "Tower Mz";
    private readonly string MOORING_FX = "Mooring Fx";
    private readonly string MOORING_FY = "Mooring Fy";
    private readonly string MOORING_FZ = "Mooring Fz";
    private readonly string MOORING_MX = "Mooring Mx";
    private readonly string MOORING_MY = "Mooring My";
    private readonly string MOORING_MZ = "Mooring Mz";
    private readonly Dictionary<string,
            List<(double x, double y, double z)>>
            posData;
    private int numOfPointsInRun;

    // The time parameters of this Signal.
    private double startTimeInRun;
    private double stepValue;
    private double endTimeInRun;

    /// <summary>
    /// Tower positions followed by mooring positions. This order fixes the entity index used in the
    /// force table, in the node numbers and in GetCoordinates.
    /// </summary>
    private List<(double x, double y, double z)>? allPos;

    // The raw data
    private double[][] forces = [];

    private Variable2D_Float32? towerFx;
    private Variable2D_Float32? towerFy;
    private Variable2D_Float32? towerFz;
    private Variable2D_Float32? towerMx;
    private Variable2D_Float32? towerMy;
    private Variable2D_Float32? towerMz;
    private Variable2D_Float32? mooringFx;
    private Variable2D_Float32? mooringFy;
    private Variable2D_Float32? mooringFz;
    private Variable2D_Float32? mooringMx;
    private Variable2D_Float32? mooringMy;
    private Variable2D_Float32? mooringMz;
    /// <summary>
    /// Set at the start of Initialize, before any data is read, so a second call always throws.
    /// </summary>
    private bool isInitialized;
    private double[]? filteredTimes;
    /// <summary>
    /// Null until SetLoadedEntities has run, so GetLoadedEntities depends on that call.
    /// </summary>
    private IEnumerable<int>? cachedNodeNumbersFromCoordinates;

    public ForcesFromRun (Run run, Dictionary<string, List<(double x, double y, double z)>> posData)
    {
        if (run.GetGroup (TOWER_MEMBER_LOADS) == null)
        {
            throw new ApplicationException ($"Group {TOWER_MEMBER_LOADS} not present in the Bladed run.");
        }

        if (run.GetGroup (MOORING_APPLIED_FORCE) == null)
        {
            throw new ApplicationException ($"Group {MOORING_APPLIED_FORCE} not present in the Bladed run.");
        }

        this.posData = posData;
        // Both position lists are required even though either one could be empty.
        if (!this.posData.ContainsKey (TOWER_LOADS_POS) || !this.posData.ContainsKey (MOORINGS_POS))
        {
            throw new ApplicationException ($"'{TOWER_LOADS_POS}' or '{MOORINGS_POS}' positions do not exist on *.POS file.");
        }

        // Tower positions come first, matching the order in which Initialize fills the table.
        allPos = [.. this.posData[TOWER_LOADS_POS], .. this.posData[MOORINGS_POS]];

        ReadForces (run);
    }

    private void ReadForces (Run run)
    {
        towerFx = run.GetVariable2DFromSpecificGroup_Float32 (TOWER_FX, TOWER_MEMBER_LOADS);
        towerFy = run.GetVariable2DFromSpecificGroup_Float32 (TOWER_FY, TOWER_MEMBER_LOADS);
        towerFz = run.GetVariable2DFromSpecificGroup_Float32 (TOWER_FZ, TOWER_MEMBER_LOADS);
        towerMx = run.GetVariable2DFromSpecificGroup_Float32 (TOWER_MX, TOWER_MEMBER_LOADS);
        towerMy = run.GetVariable2DFromSpecificGroup_Float32 (TOWER_MY, TOWER_MEMBER_LOADS);
        towerMz = run.GetVariable2DFromSpecificGroup_Float32 (TOWER_MZ, TOWER_MEMBER_LOADS);

        mooringFx = run.GetVariable2DFromSpecificGroup_Float32 (MOORING_FX, MOORING_APPLIED_FORCE);
        mooringFy = run.GetVariable2DFromSpecificGroup_Float32 (MOORING_FY, MOORING_APPLIED_FORCE);
        mooringFz = run.GetVariable2DFromSpecificGroup_Float32 (MOORING_FZ, MOORING_APPLIED_FORCE);
        mooringMx = run.GetVariable2DFromSpecificGroup_Float32 (MOORING_MX, MOORING_APPLIED_FORCE);
        mooringMy = run.GetVariable2DFromSpecificGroup_Float32 (MOORING_MY, MOORING_APPLIED_FORCE);
        mooringMz = run.GetVariable2DFromSpecificGroup_Float32 (MOORING_MZ, MOORING_APPLIED_FORCE);

        if (towerFx == null || towerFy == null || towerFz == null || mooringFx == null || mooringFy == null || mooringFz == null)
        {
            throw new ApplicationException ($"'{TOWER_FX}', '{TOWER_FY}', '{TOWER_FZ}', '{MOORING_FX}', '{MOORING_FY}' or '{MOORING_FZ}' do not exist.");
        }

        // The tower Fx variable sets the time grid for all twelve variables.
        SetSimulationStepsFromVariable (towerFx);
    }

    public double GetDeltaT () => stepValue;

    public double GetFinalTime () => filteredTimes?.Last () ?? endTimeInRun;

    public double GetInitialTime () => filteredTimes?.First ()  ?? startTimeInRun;

    public IEnumerable<int> GetLoadedEntities () => cachedNodeNumbersFromCoordinates!;

    public void SetLoadedEntities (INodeNumberLocator nodeNumberLocator)
    {
        // ToArray queries the locator once per position at this point, so later calls to
        // GetLoadedEntities reuse these node numbers in allPos order.
        cachedNodeNumbersFromCoordinates = allPos!
            .Select (pos => nodeNumberLocator.GetNodeNumberInternal (pos.x, pos.y, pos.z))
            .ToArray ();
    }

    public int GetNumberOfDofsPerLoadedEntity () => 6;

    /// <summary>
    /// Counts allPos, while Initialize sizes the table from the entity counts in the Bladed
    /// variables; the flat layout relies on the two agreeing.
    /// </summary>
    public int GetNumberOfLoadedEntities () => allPos!.Count;

    public int GetNumberOfTimeInstants ()
    {
        return (filteredTimes == null) ? numOfPointsInRun : filteredTimes.Length;
    }

    public double GetSignal (int timeIndex, int entityIndex, int dof)
    {
        if (!isInitialized)
        {
            throw new ApplicationException ("Call Initialize before GetSignal(...).");
        }

        // The row is flat with six values per entity: Fx, Fy, Fz, Mx, My, Mz. For example, entity
        // 2 with dof 4 (My) reads index 2 * 6 + 4 = 16.
        return forces[timeIndex][entityIndex * GetNumberOfDofsPerLoadedEntity () + dof];
    }

    public void Initialize (double ignoreTimesSmallerThan, double ignoreTimesLargerThan)
    {
        if (isInitialized)
        {
            throw new ApplicationException ("Initialize can be called only once.");
        }

        isInitialized = true;

        VectorOfVectorOfFloat fx = towerFx!.GetDataForAllIndependentVariableValues ();
        VectorOfVectorOfFloat fy = towerFy!.GetDataForAllIndependentVariableValues ();
        VectorOfVectorOfFloat fz = towerFz!.GetDataForAllIndependentVariableValues ();
        VectorOfVectorOfFloat mx = towerMx!.GetDataForAllIndependentVariableValues ();
        VectorOfVectorOfFloat my = towerMy!.GetDataForAllIndependentVariableValues ();
        VectorOfVectorOfFloat mz = towerMz!.GetDataForAllIndependentVariableValues ();

        VectorOfVectorOfFloat xPosVarMooring = mooringFx!.GetDataForAllIndependentVariableValues ();
        VectorOfVectorOfFloat yPosVarMooring = mooringFy!.GetDataForAllIndependentVariableValues ();
        VectorOfVectorOfFloat zPosVarMooring = mooringFz!.GetDataForAllIndependentVariableValues ();
        VectorOfVectorOfFloat rxPosVarMooring = mooringMx!.GetDataForAllIndependentVariableValues ();
        VectorOfVectorOfFloat ryPosVarMooring = mooringMy!.GetDataForAllIndependentVariableValues ();
        VectorOfVectorOfFloat rzPosVarMooring = mooringMz!.GetDataForAllIndependentVariableValues ();

        towerFx.GetIndependentVariable ().GetValuesAsNumber ();

        // Each variable is indexed by position first and time second, so fx[0].Count is the number
        // of samples and fx.Count is the number of tower positions. Kept times are start + i *
        // step, with both bounds inclusive.
        int[] timeInds = [.. Enumerable.Range (0, (int)fx[0].Count)
                         .Where (i => startTimeInRun + i * stepValue >= ignoreTimesSmallerThan &&
                                      startTimeInRun + i * stepValue <= ignoreTimesLargerThan)];
        filteredTimes = timeInds.Select (i => startTimeInRun + i * stepValue).ToArray ();
        int numOfTowerPositions = (int)fx.Count;
        int numOfMooringPositions = (int)xPosVarMooring.Count;
        // One row per kept time step, each holding (tower + mooring positions) * 6 values, all
        // zero until filled below.
        forces = new double[filteredTimes.Length][];
        for (int t = 0; t < forces.Length; t++)
        {
            forces[t] = new double[(numOfTowerPositions + numOfMooringPositions) * GetNumberOfDofsPerLoadedEntity ()];
        }

        for (int i = 0; i < numOfTowerPositions; i++)
        {
            for (int it = 0; it < filteredTimes!.Length; it++)
            {
                // timeInds maps each kept step back to its sample index in the full run.
                forces[it][i * GetNumberOfDofsPerLoadedEntity () + 0] = (double)fx[i][timeInds[it]];
                forces[it][i * GetNumberOfDofsPerLoadedEntity () + 1] = (double)fy[i][timeInds[it]];
                forces[it][i * GetNumberOfDofsPerLoadedEntity () + 2] = (double)fz[i][timeInds[it]];
                forces[it][i * GetNumberOfDofsPerLoadedEntity () + 3] = (double)mx[i][timeInds[it]];
                forces[it][i * GetNumberOfDofsPerLoadedEntity () + 4] = (double)my[i][timeInds[it]];
                forces[it][i * GetNumberOfDofsPerLoadedEntity () + 5] = (double)mz[i][timeInds[it]];
            }
        }

        for (int j = 0; j < numOfMooringPositions; j++)
        {
            // Mooring entities continue after the tower entities. With 3 tower positions, mooring
            // j = 1 becomes entity 4, and its Fy lands at index 4 * 6 + 1 = 25.
            int i = j + numOfTowerPositions;
            for (int it = 0; it < filteredTimes.Length; it++)
            {
                forces[it][i * GetNumberOfDofsPerLoadedEntity () + 0] = (double)xPosVarMooring[j][timeInds[it]];
                forces[it][i * GetNumberOfDofsPerLoadedEntity () + 1] = (double)yPosVarMooring[j][timeInds[it]];
                forces[it][i * GetNumberOfDofsPerLoadedEntity () + 2] = (double)zPosVarMooring[j][timeInds[it]];
                forces[it][i * GetNumberOfDofsPerLoadedEntity () + 3] = (double)rxPosVarMooring[j][timeInds[it]];
                forces[it][i * GetNumberOfDofsPerLoadedEntity () + 4] = (double)ryPosVarMooring[j][timeInds[it]];
                forces[it][i * GetNumberOfDofsPerLoadedEntity () + 5] = (double)rzPosVarMooring[j][timeInds[it]];
            }
        }
    }

    /// <summary>
    /// Returns the stored row itself rather than a copy, so any change the caller makes alters the
    /// table. Before Initialize the table is empty.
    /// </summary>
    public double[] GetAllDataAtTimestep (int timeIndex)
    {
        return forces[timeIndex];
    }

    IEnumerable<double[]> ITimeDomainForce.GetCoordinates ()
    {
        // Coordinates come out in entity index order, tower positions first.
        return allPos!.Select (p => new[] { p.x, p.y, p.z });
    }

    private void SetSimulationStepsFromVariable (Variable2D_Float32 xPosVar)
    {
        Variable2D_Float32 variable2D = xPosVar;
        VectorOfDouble valuesAsNumber = variable2D.GetIndependentVariable ().GetValuesAsNumber ();
        numOfPointsInRun = (int)variable2D.DataPointCount;
        // Needs at least two time values to derive the step.
        startTimeInRun = valuesAsNumber[0];
        stepValue = valuesAsNumber[1] - valuesAsNumber[0];
        endTimeInRun = valuesAsNumber.Last ();
    }
}
