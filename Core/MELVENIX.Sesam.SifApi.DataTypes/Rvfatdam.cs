/*
 * Converts the RVFATDAM card between a flat double array and typed properties, building on
 * Rvfatbase. Initialize reads nine header integers and then lets the base build the parameter and
 * position lists from index 9. GetLfData writes the same header back and asks the base to append
 * those lists from the same index, so both methods must keep one field order. The SIF variants
 * reuse these two, and GetInterpretation turns the current state into readable lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MELVENIX.Sesam.SifApi.DataTypes;

[Serializable]
public class Rvfatdam
    : Rvfatbase
{
    #region Constructors and Destructors

    public Rvfatdam()
        : base("RVFATDAM")
    {
    }

    #endregion
    #region Public Methods and Operators

    public override List<string> GetInterpretation()
    {
        // Each count appears twice, once as the declared field (Npos, Nparam) and once as the size
        // of the parsed list, so a reader can see when the two disagree.
        List<string> lines =
        [
           $"Nfield = {Nfield.ToString(CultureInfo.InvariantCulture)}",
           $"Ires = {Ires.ToString(CultureInfo.InvariantCulture)}",
           $"Iielno = {Iielno.ToString(CultureInfo.InvariantCulture)}",
           $"Ieres = {Ieres.ToString(CultureInfo.InvariantCulture)}",
           $"Irno = {Irno.ToString(CultureInfo.InvariantCulture)}",
           $"Ifatyp = {Ifatyp.ToString(CultureInfo.InvariantCulture)}",
           $"Ieltyp = {Ieltyp.ToString(CultureInfo.InvariantCulture)}",
           $"Npos = {Npos.ToString(CultureInfo.InvariantCulture)}",
           $"Number of positions = {ListOfPositions.Count.ToString(CultureInfo.InvariantCulture)}",
           $"Nparam = {Nparam.ToString(CultureInfo.InvariantCulture)}",
           $"Number of parameters = {ListOfParams.Count.ToString(CultureInfo.InvariantCulture)}"
        ];

        // The lookup text for the Ifatyp and Ires pair comes before the parameter and position
        // details, which are produced by the Params and Pos helpers from the lists themselves.
        lines.Add($"Interpretation Ires = {Ires.ToString(CultureInfo.InvariantCulture)} and Ifatyp = {Ifatyp.ToString(CultureInfo.InvariantCulture)}");
        lines.Add(Core.CoreDefinitions.GetRvfatdamIfatypAndIresData(Ifatyp, Ires));
        lines.AddRange(Params.GetPropertyData(ListOfParams));
        lines.AddRange(Pos.GetPositionData(ListOfPositions));

        return lines;
    }

    public override double[] GetLfData()
    {
        // Nfield sets the array length, so it must cover the nine header slots plus everything the
        // base helper writes from index 9. A smaller value throws IndexOutOfRangeException, and a
        // larger one leaves trailing zeros.
        double[] dataArray = new double[Nfield];
        dataArray[0] = Nfield;
        dataArray[1] = Ires;
        dataArray[2] = Iielno;
        dataArray[3] = Ieres;
        dataArray[4] = Irno;
        dataArray[5] = Ifatyp;
        dataArray[6] = Ieltyp;
        dataArray[7] = Npos;
        dataArray[8] = Nparam;

        GetParamsAndPositions(9, dataArray);

        return dataArray;
    }

    public override double[] GetSifDataArray()
    {
        return GetLfData();
    }

    public override void Initialize(double[] dataArray)
    {
        // An empty array leaves every property at its current value and does not fail on
        // dataArray[0].
        if (dataArray.Length == 0)
        {
            return;
        }

        Nfield = (int)dataArray[0];
        Ires = (int)dataArray[1];
        Iielno = (int)dataArray[2];
        Ieres = (int)dataArray[3];
        Irno = (int)dataArray[4];
        Ifatyp = (int)dataArray[5];
        Ieltyp = (int)dataArray[6];
        Npos = (int)dataArray[7];
        Nparam = (int)dataArray[8];

        // The index is passed by reference, so the position builder continues where the parameter
        // builder stopped. Swapping the two calls would read the array at the wrong offsets.
        int index = 9;
        BuildListOfParams(ref index, dataArray);
        BuildListOfPositions(ref index, dataArray);
    }

    public override void InitializeSif(double[] dataArray)
    {
        Initialize(dataArray);
    }

    #endregion
}
