namespace MELVENIX.Sesam.SifApi.DataTypes;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Core;

/// <summary>
/// PVSTRESS represents a stress variable, (normally not used in context to fatigue analysis), and the data type
/// vill normally be a part of a sif file normally with a LF values section containing the LF based PVSTRESS values. <br/>
/// Note!! <br/>
/// The PVSTRESS object model class is created such that it will be possible to
/// read and write SIF files versus the data type format description. 
/// When calculations are done based on the data values from the PVSTRESS objects, these are probably better handled by
/// another data type model that can be implemented for that specific purpose.
/// </summary>
[Serializable]
[DebuggerDisplay("Nfield = {Nfield}   ResultCaseId = {ResultCaseId}   CheckPointId = {CheckPointId}   Complex = {Complex}   NumResPoints = {NumResPoints}   NumStrCmp = {NumStrCmp}   DirOption = {DirOption}")]
public class Pvstress : RvValuesBase, IComplex
{
    /// <summary>
    /// Holds one 3-component direction vector per result point, in the same order as ResultPointId.
    /// It is filled only when DirOption is 1.
    /// </summary>
    private readonly Lazy<List<double[]>> _principalStressDirectionVector = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="Pvstress"/> class with the specified data array.
    /// Normally not used by the client application API developer. 
    /// </summary>
    /// <param name="dataArray">The array containing stress data to be used for initialization.</param>
    public Pvstress(double[] dataArray)
        : base("PVSTRESS")
    {
        Initialize(dataArray);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Pvstress"/> class.
    /// This is the constructor that is normally used by the client application API developer.
    /// </summary>
    /// <param name="resultCase">The identifier for the result case associated with the stress data.</param>
    /// <param name="checkPointId">The identifier for the check point where the stress data was measured.</param>
    /// <param name="time">Time step number of stress find if the input stress types relates to a time series,</param>
    /// <param name="stresses">A list of value tuples representing stress data, each containing an identifier and an array of stress components.</param>
    /// <param name="principalStressDirection">A list of points representing the directions of principal stress.</param>
    public Pvstress(int resultCase, int checkPointId, double time, List<(int, double[])> stresses, List<Point> principalStressDirection)
        : base("PVSTRESS")
    {
        Initialize(resultCase, checkPointId, time, stresses, principalStressDirection);
    }

    /// <summary>
    /// Initialize the PVSTRESS object.
    /// Normally used when writing the PVSTRESS data to a Sif file.
    /// </summary>
    /// <param name="resultCase">The identifier for the result case associated with the stress data.</param>
    /// <param name="checkPointId">The identifier for the check point where the stress data was measured.</param>
    /// <param name="time">The time at which the measurements were taken.</param>
    /// <param name="stressesAndDirections">A list of value tuples representing stress data, each containing an identifier and an array with the principal stress
    /// followed by a direction vector. The array must have length 4 or 7; the value at index 0 is the principal stress and the values at index 1, 2 and 3 are the direction vector.
    /// Entries with an empty array are skipped.</param>
    public Pvstress(int resultCase, int checkPointId, double time, List<(int, double[])> stressesAndDirections)
        : base("PVSTRESS")
    {
        Ires = resultCase;
        CheckPointId = checkPointId;
        Icompl = 0;
        // The count excludes entries with empty arrays, since StoreStressComponentAndVector skips
        // those.
        NumResPoints = stressesAndDirections.Count(entry => entry.Item2.Length != 0);
        NumStrCmp = 1; // Should always be 1 if only directions is present
        DirOption = 1; // Set to 1 when direction vector present
        TimeStep = time;

        // Index 0 is a placeholder for the total field count, which is set once all values are
        // appended.
        List<double> returnValue = [0.0, Ires, CheckPointId, Icompl, NumResPoints, NumStrCmp, DirOption, TimeStep];

        StoreStressComponentAndVector(stressesAndDirections);
        for (int i = 0; i < NumResPoints; i++)
        {
            returnValue.Add(ResultPointId[i]);
            // Each result point contributes its id, one principal stress and, since Icompl is 0,
            // no imaginary values. All direction vectors follow after every point's stresses.
            returnValue.AddRange(RealStresses[i]);
            returnValue.AddRange(ImagStresses[i]);
        }

        if (DirOption == 1)
        {
            for (int i = 0; i < NumResPoints; i++)
            {
                returnValue.AddRange(_principalStressDirectionVector.Value[i]);
            }
        }

        // For example, 2 points give 8 + 2*(1+1) + 2*3 = 18.
        returnValue[0] = returnValue.Count;
        SetLfData([.. returnValue]);
    }

    /// <summary>
    /// Gets the result case id belonging to the stress point.
    /// </summary>
    public int ResultCaseId => Ires;

    /// <summary>
    /// Gets the check-point id corresponding to the stress belonging to the stress point.
    /// </summary>
    public int CheckPointId { get; private set; }

    /// <summary>
    /// Gets a bool flag indicating if the given results are complex.
    /// </summary>
    public bool Complex => Icompl != 0;

    /// <summary>
    /// Gets the number of result points found in the Pvstress object
    /// </summary>
    public int NumResPoints { get; private set; }

    /// <summary>
    /// Gets the number of stress components found in the Pvstress object
    /// </summary>
    public int NumStrCmp { get; private set; }

    /// <summary>
    /// Gets the direction option flag indicating how the principal stress values calculated at the surface of the body, are defined.
    /// If 0 only the principal stress is set in the results, if set to 1 also the 3D direction vector of the principal stress is
    /// stored in the results.
    /// </summary>
    public int DirOption { get; private set; }

    /// <summary>
    /// Gets a list of the result point id's belonging to the results.
    /// </summary>
    public List<int> ResultPointId { get; private set; }

    /// <summary>
    /// Gets the time step at which the stress result was calculated.
    /// </summary>
    public double TimeStep { get; private set; }

    /// <summary>
    /// Gets the real part of the stresses in a list, with one array for each stress component.
    /// </summary>
    public List<double[]> RealStresses { get; private set; }

    /// <summary>
    /// Gets the imaginary part of the stresses in a list, with one array for each stress component.
    /// </summary>
    public List<double[]> ImagStresses { get; private set; }

    /// <summary>
    /// Gets the data array with entries in the "raw" format as they appear in Sif files
    /// </summary>
    /// <returns></returns>
    public override double[] GetSifDataArray()
    {
        return GetLfData();
    }

    #region Private methods
    private void Initialize(int resultCase, int checkPointId, double time, List<(int, double[])> stresses, List<Point> principalStressDirection)
    {
        Ires = resultCase;
        CheckPointId = checkPointId;
        TimeStep = time;
        Icompl = 0;

        NumResPoints = stresses.Count;
        if (NumResPoints > 0)
        {
            // The component count comes from the first entry. Later entries must have exactly this
            // length: a shorter one throws and a longer one overruns the copy.
            NumStrCmp = stresses[0].Item2.Length;
        }

        DirOption = 1;

        StoreThePrincipalStressesAndVectors(stresses, principalStressDirection);

        // Each result point takes 1 id, NumStrCmp stresses and 3 direction components. For
        // example, 2 points with 3 components need 8 + 2*7 = 22 values.
        int vectorSize = (1 + NumStrCmp + 3);
        double[] dataArray = new double[8 + (NumResPoints * vectorSize)];

        dataArray[0] = dataArray.Length;
        dataArray[1] = Ires;
        dataArray[2] = CheckPointId;
        dataArray[3] = Icompl;
        dataArray[4] = NumResPoints;
        dataArray[5] = NumStrCmp;
        dataArray[6] = DirOption;
        dataArray[7] = TimeStep;

        int idx = 8;
        for (int i = 0; i < NumResPoints; i++)
        {
            dataArray[idx] = ResultPointId[i];
            RealStresses[i].CopyTo(dataArray, idx + 1);
            idx += 1 + RealStresses[i].Length;
        }

        if (DirOption == 1)
        {
            for (int i = 0; i < NumResPoints; i++)
            {
                _principalStressDirectionVector.Value[i].CopyTo(dataArray, idx);
                idx += _principalStressDirectionVector.Value[i].Length;
            }
        }

        SetLfData(dataArray);
    }

    /// <inheritdoc />
    public sealed override void Initialize(double[] dataArray)
    {
        SetLfData(dataArray);

        // Same layout as the writers: an 8-value header, then per point an id, the real stresses
        // and, if complex, the imaginary stresses, then all direction vectors together.
        Nfield = (int)LfData[0];
        Ires = (int)LfData[1];
        CheckPointId = (int)LfData[2];
        Icompl = ValidateIcompl((int)LfData[3]);
        NumResPoints = (int)LfData[4];
        NumStrCmp = (int)LfData[5];
        DirOption = (int)LfData[6];
        TimeStep = LfData[7];

        // Returns the index just past the stress block, where the direction vectors start.
        var idx = StoreStresses();

        if (DirOption == 1)
        {
            for (int i = 0; i < NumResPoints; i++)
            {
                // The lazy list is appended to and never cleared, so initializing the same
                // instance twice accumulates duplicate vectors.
                _principalStressDirectionVector.Value.Add([LfData[idx], LfData[idx + 1], LfData[idx + 2]]);
                idx += 3;
            }
        }
    }

    /// <inheritdoc />
    public override void InitializeSif(double[] dataArray)
    {
        Initialize(dataArray);
    }

    /// <inheritdoc />
    public override string ToHeaderString(CultureInfo cultureInfo)
    {
        var result = string.Empty;

        result += @"Stress data values of current analysis:" + Environment.NewLine;
        result += @"---------------------------------------".ToString(cultureInfo) + Environment.NewLine;

        result += @"  Hotspot        Result Case        Time [s]         Principal stresses at result points".ToString(cultureInfo) + Environment.NewLine;
        result += string.Empty.PadLeft(50).ToString(cultureInfo);
        foreach (var point in ResultPointId)
        {
            // Result point ids are shown 1-based in the header.
            result += (point + 1).ToString(cultureInfo).PadLeft(8) + string.Empty.PadLeft(7).ToString(cultureInfo);
        }

        result += Environment.NewLine;

        return result;
    }

    /// <inheritdoc />
    public override string ToDataString(CultureInfo cultureInfo)
    {
        var result = string.Empty;
        foreach (var point in LfData)
        {
            // Writes every raw value, including the header fields, in scientific notation on a
            // single line.
            result += point.ToString(@"0.0000000E+00", cultureInfo).PadLeft(14) + string.Empty.PadLeft(2).ToString(cultureInfo);
        }

        return result;
    }

    private int StoreStresses()
    {
        ResultPointId = [];
        RealStresses = [];
        ImagStresses = [];

        int idx = 8;
        for (int i = 0; i < NumResPoints; i++)
        {
            ResultPointId.Add((int)LfData[idx++]);

            var realStresses = new double[NumStrCmp];

            for (int j = 0; j < NumStrCmp; j++)
            {
                realStresses[j] = LfData[idx++];
            }

            RealStresses.Add(realStresses);

            if (Complex)
            {
                var imagStresses = new double[NumStrCmp];

                for (int j = 0; j < NumStrCmp; j++)
                {
                    imagStresses[j] = LfData[idx++];
                }

                ImagStresses.Add(imagStresses);
            }
            else
            {
                // An empty array keeps ImagStresses aligned index-for-index with RealStresses for
                // non-complex data.
                ImagStresses.Add([]);
            }
        }

        return idx;
    }

    private void StoreStressComponentAndVector(List<(int, double[])> principalStress)
    {
        ResultPointId = [];
        RealStresses = [];
        ImagStresses = [];

        // Empty arrays are skipped. Lengths 4 and 7 are both accepted, but only the first 4 values
        // (stress plus vector) are kept.
        foreach (var resultPoint in principalStress.Where(resultPoint => resultPoint.Item2.Length != 0))
        {
            switch (resultPoint.Item2.Length)
            {
                case 4:
                case 7:
                    ResultPointId.Add(resultPoint.Item1);
                    RealStresses.Add([resultPoint.Item2[0]]);
                    ImagStresses.Add([]);
                    _principalStressDirectionVector.Value.Add([resultPoint.Item2[1], resultPoint.Item2[2], resultPoint.Item2[3]]);
                    break;

                default:
                    throw new ApplicationException("Pvstress.StoreThePrincipalStressesAndVectors -- ValueTuple<int, double[]> where double[].Length = 7 or 4 - length was = " + resultPoint.Item2.Length.ToString(CultureInfo.InvariantCulture));
            }
        }
    }

    private void StoreThePrincipalStressesAndVectors(List<(int, double[])> stress, List<Point> stressDirection)
    {
        ResultPointId = [];
        RealStresses = [];
        ImagStresses = [];

        foreach (var resultPoint in stress)
        {
            // Entries shorter than NumStrCmp are rejected. Longer entries pass this check but then
            // overrun the NumStrCmp-sized array in the copy loop.
            if (resultPoint.Item2.Length < NumStrCmp)
            {
                throw new ApplicationException("Pvstress.StoreThePrincipalStressesAndVectors -- resultPoint.Item2.Length < NumStrCmp+1 not true (" + resultPoint.Item2.Length + " vs " + (NumStrCmp + 1) + ")");
            }

            ResultPointId.Add(resultPoint.Item1);
            var stresses = new double[NumStrCmp];
            for (int i = 0; i < resultPoint.Item2.Length; i++)
            {
                stresses[i] = resultPoint.Item2[i];
            }

            RealStresses.Add(stresses);
            ImagStresses.Add([]);
        }

        // Directions are paired with result points by position, so this list must have one point
        // per stress entry for the layout written by Initialize.
        foreach (var resultPoint in stressDirection)
        {
            _principalStressDirectionVector.Value.Add([resultPoint.X, resultPoint.Y, resultPoint.Z]);
        }
    }
    #endregion
}
