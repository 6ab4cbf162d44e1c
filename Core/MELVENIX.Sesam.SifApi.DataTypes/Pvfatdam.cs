namespace MELVENIX.Sesam.SifApi.DataTypes;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using System.Diagnostics;

/// <summary>
/// Represents one pvfatdam data entry (for each combination of criterion and damage calculation result case) containing results for one pvf entity
/// with the damage results for one section.
/// </summary>
[Serializable]
[DebuggerDisplay("Nfield = {Nfield}   ResultId = {ResultId}   CheckPointId = {CheckPointId}   SesamEntityNumber = {SesamEntityNumber}   FatigueCheckPointSide = {FatigueCheckPointSide}   TimeSeriesLength = {TimeSeriesLength}   NumResPts = {NumResPts}   NumberOfSectors = {NumberOfSectors}")]
public class Pvfatdam : RvValuesBase
{
    /// <summary>
    /// True only while the stored raw array still matches the typed fields. Any change to the
    /// damage values must clear it so GetLfData rebuilds the array.
    /// </summary>
    private bool _lfDataIsSetCorrectly;

    // Constants

    /// <summary>
    /// This value represents the -1 value used in SESAM files to represent that no damage value was set. In this class the unset damage value is represented by the
    /// constant named NotSetDamage = -1.0.  When damage values are stored, loaded and compared this value will be what is used internally.
    /// </summary>
    public const double NotSetDamage = -1.0;

    // Constructors ------------------------------------------------------------

    /// <summary>
    /// Constructor that creates an empty Pvfatdam object.
    /// </summary>
    public Pvfatdam()
        : base("PVFATDAM")
    {
        Sectors = [];
    }

    /// <summary>
    /// Constructor that creates a Pvfatdam object from input data parameters.
    /// </summary>
    /// <param name="resultNumber">Result case number</param>
    /// <param name="checkPointId">Check point id</param>
    /// <param name="elementNumber">SESAM element number, of the shell element of the section that the damage results apply to</param>
    /// <param name="fatigueCheckPointSide">The fatigue check point side</param>
    /// <param name="timeSeriesLength">Time series time duration length in seconds</param>
    /// <param name="data">The pvfatdam data as a list of ValueTuple with the result point number and value pair.
    /// Each such tuple has a result point id and an array with the damage results associated with that result point id.
    /// The array in turn must have at least two double values having the meaning: damage, number of cycles.</param>
    public Pvfatdam(int resultNumber, int checkPointId, int elementNumber, int fatigueCheckPointSide, double timeSeriesLength,
        List<(int node, double[] data)> data)
        : base("PVFATDAM")
    {
        // Header layout: [0] field count placeholder, [1] result number, [2] check point, [3]
        // element, [4] side, [5] time series length, [6] result point count, [7] sector count 1,
        // then one sector with 1 critical plane, first and last angle 0 and theta 0. Initialize
        // reads exactly this order, so the positions must not move.
        List<double> values = [10, resultNumber, checkPointId, elementNumber, fatigueCheckPointSide, timeSeriesLength, data.Count, 1, 1, 0, 0, 0];

        // Each input tuple becomes a triple (result point number, damage, cycles). Only the first
        // two array entries are read, so an array shorter than 2 throws.
        List<double> resultData = [];

        foreach (var (node, resData) in data)
        {
            resultData.Add(node);
            resultData.Add(resData[0]); // damage value
            resultData.Add(resData[1]); // cycles
        }

        values.AddRange(resultData);
        var lfData = values.ToArray();
        // The field count is the total array length, so it is patched only after the data is
        // appended. For example, 2 result points give 12 + 2*3 = 18.
        lfData[0] = lfData.Length;
        Sectors = [];
        // Cleared before Initialize, which sets it back to true once the raw array is stored.
        _lfDataIsSetCorrectly = false;
        Initialize(lfData);
    }

    /// <summary>
    /// Constructor that is used in the Sif file handling. Normally not used by
    /// the API client application developer.
    /// </summary>
    /// <param name="dataArray">The input data array as appear in SESAM files</param>
    public Pvfatdam(double[] dataArray)
        : base("PVFATDAM")
    {
        Sectors = [];
        _lfDataIsSetCorrectly = false;
        Initialize(dataArray);
    }

    // Public properties

    /// <summary>
    /// Gets the result id
    /// </summary>
    public int ResultId => Ires;

    /// <summary>
    /// Gets the check point id.
    /// The check point number is generated in Xtract Determine Stress Points and
    /// triggers the generation of multiple check point in the hotspot stress entity
    /// set of the element for a structural detail.
    /// </summary>
    public int CheckPointId { get; private set; }

    /// <summary>
    /// Gets the SESAM element number (shell or member entity set) that the results apply to.
    /// </summary>
    public int SesamEntityNumber { get; private set; }       // Just called element number in the result files produced by the Stofat program (see pvfatdam.txt, pvfatdam data type definition in UserGuide.pdf - appendix)

    /// <summary>
    /// Gets the fatigue check point side.
    /// For each section (the set of grid points forming an element side) one fatigue check point side is defined.
    /// It is the side that the damage results apply to.
    /// </summary>
    public int FatigueCheckPointSide { get; private set; }    

    /// <summary>
    /// Gets the time series length (the length of the time series data).
    /// </summary>
    public double TimeSeriesLength { get; private set; } // In seconds

    /// <summary>
    /// Gets the number of result points of the section.
    /// </summary>
    public int NumResPts { get; private set; }

    /// <summary>
    /// Gets the number of sectors of the section.
    /// </summary>
    public int NumberOfSectors { get; private set; }

    /// <summary>
    /// The sector definitions
    /// </summary>
    public List<IFatigueSector> Sectors { get; }

    // Public methods

    /// <summary>
    /// Gets a value tuple with: <br/>
    /// 1) Max damage in critical planes with 0 degrees +-60 degrees sector, <br/>
    /// 2) Max damage in critical planes with 90 degrees +-45 degrees sector , <br/>
    /// 3) Max damage in critical planes with 0 degrees +-60 degrees sector on opposite side, <br/>
    /// 4) Max damage in critical planes with 90 degrees +-45 degrees sector on opposite side, <br/>
    /// 5) Normal damage side, <br/>
    /// 6) Parallel damage side <br/>
    /// </summary>
    public (double normalDamage, double parallelDamage, double normalOppositeDamage, double parallelOppositeDamage, SesamFatigueCheckPointSide normalSide, SesamFatigueCheckPointSide parallelSide)
        GetMaxNormalAndParallelDamageBothSides()
    {
        // Maxima start at NotSetDamage (-1), so any non-negative damage replaces them. A maximum
        // that is still -1 means no plane in that angle range had results.
        double normalDamage = NotSetDamage, parallelDamage = NotSetDamage, normalOppositeDamage = NotSetDamage, parallelOppositeDamage = NotSetDamage;
        SesamFatigueCheckPointSide normalSide = SesamFatigueCheckPointSide.BothSides;
        SesamFatigueCheckPointSide parallelSide = SesamFatigueCheckPointSide.BothSides;

        foreach (var sector in Sectors)
        {
            foreach (var plane in sector.CriticalPlaneCandidates)
            {
                int numRes = plane.Results.Count;

                // With 6 or 2 results per plane, the first half belongs to this side and the
                // second half to the opposite side. For example, with 6 results, indices 0 to 2
                // are this side and 3 to 5 are the opposite side.
                if (numRes == 6 || numRes == 2) // Element side is either Opening or Internal and =+-10deg use has been applied
                {
                    int halfCount = numRes/2;
                    int resultIndex = 0;
                    foreach (var result in plane.Results)
                    {
                        if (resultIndex < halfCount)
                        {
                            // The normal range (|theta| <= 60) and the parallel range (|theta| >=
                            // 45) overlap between 45 and 60 degrees. A plane in that band counts
                            // toward both maxima.
                            if (Math.Abs(plane.Theta) <= 60 && result.Damage > normalDamage)
                                normalDamage = result.Damage;

                            if (Math.Abs(plane.Theta) >= 45 && result.Damage > parallelDamage)
                                parallelDamage = result.Damage;
                        }
                        else
                        {
                            if (Math.Abs(plane.Theta) <= 60 && result.Damage > normalOppositeDamage)
                                normalOppositeDamage = result.Damage;

                            if (Math.Abs(plane.Theta) >= 45 && result.Damage > parallelOppositeDamage)
                                parallelOppositeDamage = result.Damage;
                        }

                        resultIndex++;
                    }

                    // The sides are re-evaluated after every plane using the running maxima, so
                    // the final value reflects all planes seen so far. On a tie the open side
                    // wins.
                    if (normalOppositeDamage > normalDamage)
                        normalSide = SesamFatigueCheckPointSide.OtherSide;
                    else
                        normalSide = SesamFatigueCheckPointSide.OpenSide;

                    if (parallelOppositeDamage > parallelDamage)
                        parallelSide = SesamFatigueCheckPointSide.OtherSide;
                    else if (parallelDamage > NotSetDamage)
                        parallelSide = SesamFatigueCheckPointSide.OpenSide;
                }
                else if (numRes == 3 || numRes == 1) // Element side is either Opening or Internal and =+-10deg not used
                {
                    // With 3 or 1 results there is no side split, so every result goes into the
                    // opposite-side maxima and both sides report NA.
                    normalSide = SesamFatigueCheckPointSide.NA;
                    parallelSide = SesamFatigueCheckPointSide.NA;
                    foreach (var result in plane.Results)
                    {
                        if (Math.Abs(plane.Theta) <= 60 && result.Damage > normalOppositeDamage)
                            normalOppositeDamage = result.Damage;

                        if (Math.Abs(plane.Theta) >= 45 && result.Damage > parallelOppositeDamage)
                            parallelOppositeDamage = result.Damage;
                    }
                }
                else
                {
                    // Any other result count per plane stops processing with an exception.
                    throw new ApplicationException("Pvfatdam.GetMaxNormalAndParallelDamageBothSides -- Illegal number of result points = " + plane.Results.Count.ToString(CultureInfo.InvariantCulture));
                }
            }
        }
      
        return (normalDamage, parallelDamage, normalOppositeDamage, parallelOppositeDamage, normalSide, parallelSide);
    }


    /// <summary>
    /// Initialize damage value with multiplication by the occurrence factor
    /// </summary>
    /// <param name="occurrenceFactor"></param>
    public void InitializeDamage(double occurrenceFactor)
    {
        // Damage values change, so the cached raw array becomes stale and is rebuilt on the next
        // GetLfData.
        _lfDataIsSetCorrectly = false;
        foreach (var sector in Sectors)
        {
            foreach (var plane in sector.CriticalPlaneCandidates)
            {
                foreach (var result in plane.Results)
                {
                    // Scales damage in place. Cycles are left unchanged.
                    result.Damage *= occurrenceFactor;
                }
            }
        }
    }

    /// <summary>
    /// Adds the other entry's damage into this one, plane by plane and result by result. The sector
    /// count, the critical plane count per sector and the plane angles (within 0.01) must match,
    /// otherwise an exception is thrown. Results are paired by position, so the other plane needs
    /// at least as many results. Sectors processed before a mismatch keep their added damage.
    /// </summary>
    public void AccumulateDamage(Pvfatdam other)
    {
        if (NumberOfSectors == other.NumberOfSectors)
        {
            // Cleared before any damage is added, so even a partial accumulation forces a rebuild
            // of the raw array.
            _lfDataIsSetCorrectly = false;
            int sectorIndex = 0;
            foreach (var sector in Sectors)
            {
                var otherSector = other.Sectors[sectorIndex];
                if (sector.NumberOfCriticalPlanes == otherSector.NumberOfCriticalPlanes)
                {
                    int criticalPlaneCandidateweightIndex = 0;
                    foreach (var plane in sector.CriticalPlaneCandidates)
                    {
                        var otherPlane = otherSector.CriticalPlaneCandidates[criticalPlaneCandidateweightIndex];
                        // Angles are compared with a 0.01 tolerance instead of exact equality,
                        // because they are doubles read from file data.
                        if (Math.Abs(plane.Theta - otherPlane.Theta) <= 0.01)
                        {
                            int resultPointIndex = 0;
                            foreach (var result in plane.Results)
                            {
                                result.Damage += otherPlane.Results[resultPointIndex++].Damage;
                            }
                        }
                        else
                        {
                            throw new ApplicationException(
                                "Pvfatdam.AccumulateDamage - Critical plane candidates angles are not equal on two Pvfatdam data type sets -- This angle = " + 
                                plane.Theta.ToString(CultureInfo.InvariantCulture) +
                                ", the other angle = " + otherPlane.Theta.ToString(CultureInfo.InvariantCulture));
                        }

                        criticalPlaneCandidateweightIndex++;
                    }
                }
                else
                {
                    throw new ApplicationException("Pvfatdam.AccumulateDamage - Number of critical plane candidates sectors are not equal for a sector of the two Pvfatdam data type sets");
                }

                sectorIndex++;
            }
        }
        else
        {
            throw new ApplicationException("Pvfatdam.AccumulateDamage - Number of sectors are not equal for the two Pvfatdam data type sets");
        }
    }

    /// <summary>
    /// Gets a value tuple with data for all sectors damage results and critical plane candidates:
    /// item1: sector id (starting with 0), 
    /// item2: critical plane id (starting with 0),
    /// item3: result point id,
    /// item4: array with three values: 0: damage, 1: cycles, 2: angle of the critical plane.
    /// </summary>
    /// <returns>Damage results for all sectors and critical plane candidates</returns>
    public List<(int sectorId, int criticalPlaneId, int resultPointId, double[] value)> GetDamageResults()
    {
        List<(int sectorId, int criticalPlaneId, int resultPointId, double[] value)> returnValue = [];

        int sectorId = 0;

        foreach (var sector in Sectors)
        {
            int criticalPlaneId = 0;
            foreach (var plane in sector.CriticalPlaneCandidates)
            {
                foreach (var result in plane.Results)
                {
                    // Sector and plane ids are positional counters starting at 0. The result point
                    // id is the stored number.
                    returnValue.Add((sectorId, criticalPlaneId, result.ResultPointNumber, [result.Damage, result.Cycles, plane.Theta]));
                }

                criticalPlaneId++;
            }

            sectorId++;
        }

        return returnValue;
    }


    /// <summary>
    /// Gets a Vector of value tuples from all sectors with damage results and critical plane candidates,
    /// with content as follows:
    /// item1: result point id,
    /// item2: array with two values: 0: damage, 1: cycles.
    /// </summary>
    /// <returns>List with results registered one result point for each critical plane</returns>
    public List<(int resultPointId, double[] values)> GetElementDamageResults()
    {
        List<(int resultPointId, double[] values)> returnValue = [];

        foreach(var sector in Sectors)
        {
            foreach(var plane in sector.CriticalPlaneCandidates)
            {
                foreach (var result in plane.Results)
                {
                    returnValue.Add((result.ResultPointNumber, [result.Damage, result.Cycles]));
                }
            }
        }

        return returnValue;
    }

    /// <summary>
    /// Gets a value tuple with data (item1: Sector id, item2: critical plane id, item3: Result point id, item4: array 0= Damage, 1=Cycles, 2=Critical plane angle)
    /// for the result point of the section with the highest damage.
    /// </summary>
    public (int sectorId, int criticalPlaneId, int resultPointId, double[] value) GetMaxDamage()
    {
        var damageResults = GetDamageResults();

        int outsectorId = 0, outCriticalPlaneId = 0, outResultPointId = 0;
        // Starting the maximum at -1 means unset (-1) damages never win. If there are no results
        // at all, the method returns zeros with damage -1.
        double outCycles = 0.0, outTheta = 0.0, maxDamage = -1.0;
        foreach (var (sectorId, criticalPlaneId, resultPointId, values) in damageResults)
        {
            // A strict greater-than keeps the first occurrence when several results share the
            // maximum damage.
            if (values[0] > maxDamage)
            {
                outsectorId = sectorId;
                outCriticalPlaneId = criticalPlaneId;
                outResultPointId = resultPointId;
                maxDamage = values[0];
                outCycles = values[1];
                outTheta = values[2];
            }
        }

        return (outsectorId, outCriticalPlaneId, outResultPointId, [maxDamage, outCycles, outTheta]);
    }

    /// <summary>
    /// Gets the LF data of the object as a double array, which is suitable for internal usage.
    /// </summary>
    public override double[] GetLfData()
    {
        // Returns the array stored by Initialize unchanged while no damage has been modified
        // since. Otherwise the array is rebuilt from the typed fields.
        if (_lfDataIsSetCorrectly)
            return base.GetLfData();

        // Sized by Nfield, so the sector, plane and result counts must still agree with the
        // original field count. Otherwise writing overruns or leaves trailing zeros.
        double[] returnValue = new double[Nfield];
        returnValue[0] = Nfield;
        returnValue[1] = Ires;
        returnValue[2] = CheckPointId;
        returnValue[3] = SesamEntityNumber;
        returnValue[4] = FatigueCheckPointSide;
        returnValue[5] = TimeSeriesLength;
        returnValue[6] = NumResPts;
        returnValue[7] = NumberOfSectors;
        int idx = 8;

        foreach( var sector in Sectors )
        {
            returnValue[idx++] = sector.NumberOfCriticalPlanes;
            returnValue[idx++] = sector.FirstCriticalPlaneCandidateAngle;
            returnValue[idx++] = sector.LastCriticalPlaneCandidateAngle;

            foreach( var plane in sector.CriticalPlaneCandidates )
            {
                returnValue[idx++] = plane.Theta;

                foreach( var result in plane.Results )
                {
                    returnValue[idx++] = result.ResultPointNumber;
                    returnValue[idx++] = result.Damage;
                    returnValue[idx++] = result.Cycles;
                }
            }
        }
        return returnValue;
    }

    /// <summary>
    /// Initializes the data values of this instance of the Pvfatdam class with the input double array containing LF data in "raw" format as
    /// appearing in SESAM result files. The initialization will also initialize the sector specific data in the Sectors list.
    /// </summary>
    /// <param name="dataArray">The input data array</param>
    /// <exception cref="ApplicationException"></exception>
    public sealed override void Initialize(double[] dataArray)
    {
        // Layout: an 8-value header, then per sector (plane count, first angle, last angle), then
        // per plane (theta, then NumResPts triples of result point, damage, cycles).
        Nfield = Convert.ToInt32(dataArray[0]);
        Ires = Convert.ToInt32(dataArray[1]);
        CheckPointId = Convert.ToInt32(dataArray[2]);
        SesamEntityNumber = Convert.ToInt32(dataArray[3]);
        FatigueCheckPointSide = Convert.ToInt32(dataArray[4]);
        TimeSeriesLength = dataArray[5];
        NumResPts = Convert.ToInt32(dataArray[6]);
        NumberOfSectors = Convert.ToInt32(dataArray[7]);
        int idx = 8;
        for (int sectorCounter = 0; sectorCounter < NumberOfSectors; sectorCounter++)
        {
            int numberOfCriticalPlanes = Convert.ToInt32(dataArray[idx++]);
            double firstAngle = dataArray[idx++];
            double lastAngle = dataArray[idx++];
            var sector = new PvfatdamSector
            {
                NumberOfCriticalPlanes = numberOfCriticalPlanes
            };

            for (int criticalPlanesCounter = 0; criticalPlanesCounter < numberOfCriticalPlanes; criticalPlanesCounter++)
            {
                var theta = dataArray[idx++];
                List<IFatigueDamageResult> results = [];

                for (int resultPointNumber = 0; resultPointNumber < NumResPts; resultPointNumber++)
                {
                    // Checks that a full triple remains before reading. A shorter array, as
                    // produced by an older layout, is rejected here instead of failing with an
                    // index error.
                    if (idx + 3 > dataArray.Length)
                        throw new ApplicationException("Pvfatdam.Initialize -- Corrupt input data -- input data is likely created by means of an obsolete Pvfatdam definition.");

                    // The arguments are evaluated left to right, so idx advances through result
                    // point, damage and cycles in file order.
                    results.Add(FatigueDamageResultFactory.Create(Convert.ToInt32(dataArray[idx++]), dataArray[idx++], dataArray[idx++]));
                }

                sector.AddCriticalPlaneCandidate(new PvfatdamCriticalPlaneCandidate(theta, results));
            }

            sector.FirstCriticalPlaneCandidateAngle = firstAngle;
            sector.LastCriticalPlaneCandidateAngle = lastAngle;

            Sectors.Add(sector);
        }

        // Keeps the raw input array so GetLfData can return it as-is until the damage changes.
        SetLfData(dataArray);
        _lfDataIsSetCorrectly = true;
    }

    // Base class implementation

    /// <summary>
    /// Gets the file header string. <br/>
    /// In this derived instance only an empty string is produced. That is because
    /// the header information is not available before all parts of a file is read and/or written. <br/>
    /// A regular usage of a Pvfatdam object always concerns an instance read from 
    /// a Sif file or a text file and after parsing, the header string is available from the Sif File object.
    /// </summary>
    /// <param name="cultureInfo">The culture information used in number conversions into a string</param>
    /// <returns>Always returns an empty string</returns>
    public override string ToHeaderString(CultureInfo cultureInfo)
    {
        return string.Empty;
    }

    /// <summary>
    /// Gets a formatted string suitable for writing to a Sif file.
    /// </summary>
    /// <param name="cultureInfo">The culture information used in number conversions into a string</param>
    /// <returns>A string object with the data to be written to a Sif file</returns>
    public override string ToDataString(CultureInfo cultureInfo)
    {
        string outputValue = string.Empty;

        outputValue += @"Result id:               " + string.Format(cultureInfo, "{0}", ResultId).PadLeft(16) + Environment.NewLine;
        outputValue += @"Check point id:          " + string.Format(cultureInfo, "{0}", CheckPointId).PadLeft(16) + Environment.NewLine;
        outputValue += @"Sesam entity:            " + string.Format(cultureInfo, "{0}", SesamEntityNumber).PadLeft(16) + Environment.NewLine;
        // The side integer is cast to the enum. A value without a named member prints as a number.
        outputValue += @"Side:                    " + ((SesamFatigueCheckPointSide)FatigueCheckPointSide).ToString() + Environment.NewLine;
        outputValue += @"Time series length:      " + string.Format(cultureInfo, "{0:0.00000000E+00}", TimeSeriesLength).PadLeft(16) + Environment.NewLine;
        outputValue += @"Number of result points: " + string.Format(cultureInfo, "{0}", NumResPts).PadLeft(16) + Environment.NewLine;
        outputValue += @"Number of sectors:       " + string.Format(cultureInfo, "{0}", NumberOfSectors).PadLeft(16) + Environment.NewLine;
        outputValue += @"For each sector" + Environment.NewLine;
        foreach (var sector in Sectors)
        {
            outputValue += sector.ToDataString(cultureInfo, TimeSeriesLength);
        }

        return outputValue;
    }

    /// <summary>
    /// Compares the state of this unit and another and returns a tuple with a log string and a tuple with info if the two instances are equal
    /// and the maximum difference value occurring if there is a difference.
    /// </summary>
    /// <param name="other">The other object to compare with</param>
    /// <param name="equal">A tuple with a bool indicating if the two instances are equal and a double with the maximum difference value, if there is a difference</param>
    /// <returns>A tuple with two strings. The first one is the logging string that is always produced and appended to the logger object when logging a comparison and
    /// the second one is the error log producing an entry only when logging is in verbose mode and there is a difference.</returns>
    public override (string log, string errorLog) CompareCard(Card other, out (bool equal, double difference) equal)
    {
        string logString = string.Empty;
        string errorLogString = string.Empty;
        string thisCardState = "Processing pvfatdam entry:" + Environment.NewLine;
        thisCardState += "   ResultId:          " + ResultId.ToString(MELVENIXMagicNumbers.DefaultCulture) + Environment.NewLine;
        thisCardState += "   CheckPointId:      " + CheckPointId.ToString(MELVENIXMagicNumbers.DefaultCulture) + Environment.NewLine;
        thisCardState += "   SesamEntityNumber: " + SesamEntityNumber.ToString(MELVENIXMagicNumbers.DefaultCulture) + Environment.NewLine;
        var otherObject = other as Pvfatdam;
        if (otherObject is not null)
        {
            // These logger maxima are static and reset for every comparison, so they describe only
            // the most recent CompareCard call.
            PvfatdamLogger.MaxPvfatdamAbsoluteDifference = 0.0;
            PvfatdamLogger.MaxPvfatdamRelativeDifference = 0.0;

            string differentValues = DiffPvfatdam(otherObject, PvfatdamLogger.IgnoreNumberOfCycles, out equal);

            if (!string.IsNullOrEmpty(differentValues))
            {
                errorLogString += thisCardState;
                errorLogString += differentValues;
                errorLogString += Environment.NewLine;
            }

            string maxDifference = "Logged pvfatdam damage differences:" + Environment.NewLine;
            maxDifference += "   Max absolute damage difference: " + PvfatdamLogger.MaxPvfatdamAbsoluteDifference.ToString(MELVENIXMagicNumbers.DefaultCulture) + Environment.NewLine;
            maxDifference += "   Max relative damage difference: " + PvfatdamLogger.MaxPvfatdamRelativeDifference.ToString(MELVENIXMagicNumbers.DefaultCulture) + Environment.NewLine;

            logString += thisCardState;
            logString += maxDifference;
        }
        else
        {
            errorLogString += thisCardState;
            errorLogString += "   Other is not Pvfatdam" + Environment.NewLine;
            // A card of another type counts as unequal, with difference 1.0.
            equal.equal = false;
            equal.difference = 1.0;
        }

        return (logString, errorLogString);
    }

    /// <summary>
    /// Compares this object with another and returns a string with a description of all differences, if any.
    /// </summary>
    /// <param name="other">The Pvfatdam object to compare with.</param>
    /// <returns>A string with all differences mentioned. The string is empty if there are no differences.</returns>
    private string DiffPvfatdam(Pvfatdam other, bool ignoreCycles, out (bool equal, double difference) equal)
    {
        string outputValue = string.Empty;
        // SesamEntityNumber is compared as well, so entries that differ only in element number
        // diff as unequal.
        outputValue += PvfatdamHelper.GetDifference(Nfield, other.Nfield, nameof(Nfield), out equal);
        outputValue += PvfatdamHelper.GetDifference(ResultId, other.ResultId, nameof(ResultId), out var equalTuple);
        outputValue += PvfatdamHelper.GetDifference(CheckPointId, other.CheckPointId, nameof(CheckPointId), out var equalTuple2);
        outputValue += PvfatdamHelper.GetDifference(SesamEntityNumber, other.SesamEntityNumber, nameof(SesamEntityNumber), out var equalTuple3);
        outputValue += PvfatdamHelper.GetDifference(FatigueCheckPointSide, other.FatigueCheckPointSide, nameof(FatigueCheckPointSide), out var equalTuple4);
        outputValue += PvfatdamHelper.GetDifference(TimeSeriesLength, other.TimeSeriesLength, nameof(TimeSeriesLength), out var equalTuple5);
        outputValue += PvfatdamHelper.GetDifference(NumResPts, other.NumResPts, nameof(NumResPts), out var equalTuple6);
        outputValue += PvfatdamHelper.GetDifference(NumberOfSectors, other.NumberOfSectors, nameof(NumberOfSectors), out var equalTuple7);
        
        equal = equal.GetUpdated(equalTuple7).GetUpdated(equalTuple6).GetUpdated(equalTuple5).GetUpdated(equalTuple4).GetUpdated(equalTuple3).GetUpdated(equalTuple2).GetUpdated(equalTuple);

        // Sectors are compared pairwise only when the counts match. On a count mismatch only the
        // counts are reported, and equality is decided by the NumberOfSectors diff above.
        if (Sectors.Count == other.Sectors.Count)
        {
            for (int i = 0; i < Sectors.Count; i++)
            {
                outputValue += Sectors[i].Compare(other.Sectors[i], ignoreCycles, out var sectorsEqual);
                equal = equal.GetUpdated(sectorsEqual);
            }
        }
        else
        {
            outputValue += @"Different sector count: " + Environment.NewLine;
            outputValue += @"   This Sectors container count  = " + Sectors.Count.ToString(CultureInfo.InvariantCulture) + Environment.NewLine;
            outputValue += @"   Other Sectors container count = " + other.Sectors.Count.ToString(CultureInfo.InvariantCulture) + Environment.NewLine;
        }

        return outputValue;
    }
}

/// <summary>
/// Factory type for construction of IFatigueDamageResults
/// </summary>
public static class FatigueDamageResultFactory
{
    /// <summary>
    /// Creates a new item of type IFatigueDamageResult
    /// </summary>
    /// <param name="resultPointNumber">Result point id object belongs to</param>
    /// <param name="damage">Damage value</param>
    /// <param name="cycles">Number of simulated cycles</param>
    public static IFatigueDamageResult Create(int resultPointNumber, double damage, double cycles)
    {
        return new PvfatdamResult(resultPointNumber, damage, cycles);
    }
}

/// <summary>
/// Factory type for construction of IFatigueCriticalPlane
/// </summary>
public static class FatigueCriticalPlaneFactory
{
    /// <summary>
    /// Creates a new item of type IFatigueCriticalPlane
    /// </summary>
    /// <param name="theta">Angle of critical plane</param>
    /// <param name="results">Damage results for each result point of the critical plane</param>
    public static IFatigueCriticalPlane Create(double theta, List<IFatigueDamageResult> results)
    {
        return new PvfatdamCriticalPlaneCandidate(theta, results);
    }
}

/// <summary>
/// Factory type for construction of IFatigueSector
/// </summary>
public static class FatigueSectorFactory
{
    /// <summary>
    /// Creates a new item of type IFatigueSector
    /// </summary>
    public static IFatigueSector Create()
    {
        return new PvfatdamSector();
    }
}
