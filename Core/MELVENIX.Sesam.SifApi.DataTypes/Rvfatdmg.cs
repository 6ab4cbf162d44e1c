/*
 * Converts the RVFATDMG card with the same scheme as RVFATDAM, except that Imem and FatprpId fill
 * slots 2 and 3 in place of Iielno. This moves the shared parameter and position block to index
 * 10. Initialize fills the ten header integers and hands the rest to the base list builders.
 * GetLfData writes them back in the same order, and the SIF methods reuse both. GetInterpretation
 * lists the header, a lookup text for the Ifatyp and Ires pair, then the parameters and positions.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace MELVENIX.Sesam.SifApi.DataTypes;

[Serializable]
[DebuggerDisplay(
    "Nfield = {Nfield}   Ires = {Ires}   Imem = {Imem}   FatprpId = {FatprpId}   Ieres = {Ieres}   Irno = {Irno}   Ifatyp = {Ifatyp}   Ieltyp = {Ieltyp}   Npos = {Npos}   Nparam = {Nparam}"
)]
public class Rvfatdmg
    : Rvfatbase
{
    #region Constructors and Destructors

    public Rvfatdmg()
        : base("RVFATDMG")
    {
    }

    #endregion
    #region Public Properties

    /// <summary>
    /// Card-specific integers taken from dataArray[2] and dataArray[3]. Their setters are
    /// protected, so outside code changes them only through Initialize.
    /// </summary>
    public int Imem { get; protected set; }

    public int FatprpId { get; protected set; }

    #endregion
    #region Public Methods and Operators

    public override List<string> GetInterpretation()
    {
        List<string> lines =
        [
           $"Nfield = {Nfield.ToString(CultureInfo.InvariantCulture)}",
           $"Ires = {Ires.ToString(CultureInfo.InvariantCulture)}",
           $"Imem = {Imem.ToString(CultureInfo.InvariantCulture)}",
           $"FatPrp-Id = {FatprpId.ToString(CultureInfo.InvariantCulture)}",
           $"Ieres = {Ieres.ToString(CultureInfo.InvariantCulture)}",
           $"Irno = {Irno.ToString(CultureInfo.InvariantCulture)}",
           $"Ifatyp = {Ifatyp.ToString(CultureInfo.InvariantCulture)}",
           $"Ieltyp = {Ieltyp.ToString(CultureInfo.InvariantCulture)}",
           $"Npos = {Npos.ToString(CultureInfo.InvariantCulture)}",
           $"Number of positions = {ListOfPositions.Count.ToString(CultureInfo.InvariantCulture)}",
           $"Nparam = {Nparam.ToString(CultureInfo.InvariantCulture)}",
           $"Number of parameters = {ListOfParams.Count.ToString(CultureInfo.InvariantCulture)}"
        ];

        lines.Add($"Interpretation Ires = {Ires.ToString(CultureInfo.InvariantCulture)} and Ifatyp = {Ifatyp.ToString(CultureInfo.InvariantCulture)}");
        // The text for the Ifatyp and Ires combination comes from the same lookup that RVFATDAM
        // uses.
        lines.Add(Core.CoreDefinitions.GetRvfatdamIfatypAndIresData(Ifatyp, Ires));
        lines.AddRange(Params.GetPropertyData(ListOfParams));
        lines.AddRange(Pos.GetPositionData(ListOfPositions));

        return lines;
    }

    public override double[] GetLfData()
    {
        // With ten header slots before the shared block, Nfield must equal 10 plus whatever
        // GetParamsAndPositions writes from index 10. A smaller value throws
        // IndexOutOfRangeException.
        double[] dataArray = new double[Nfield];

        dataArray[0] = Nfield;
        dataArray[1] = Ires;
        dataArray[2] = Imem;
        dataArray[3] = FatprpId;
        dataArray[4] = Ieres;
        dataArray[5] = Irno;
        dataArray[6] = Ifatyp;
        dataArray[7] = Ieltyp;
        dataArray[8] = Npos;
        dataArray[9] = Nparam;

        GetParamsAndPositions(10, dataArray);

        return dataArray;
    }

    public override double[] GetSifDataArray()
    {
        return GetLfData();
    }

    public override void Initialize(double[] dataArray)
    {
        // dataArray must hold at least the ten header values plus what the two list builders read.
        // An empty array throws IndexOutOfRangeException on this line.
        Nfield = (int)dataArray[0];
        Ires = (int)dataArray[1];
        Imem = (int)dataArray[2];
        FatprpId = (int)dataArray[3];
        Ieres = (int)dataArray[4];
        Irno = (int)dataArray[5];
        Ifatyp = (int)dataArray[6];
        Ieltyp = (int)dataArray[7];
        Npos = (int)dataArray[8];
        Nparam = (int)dataArray[9];

        // Index 10 is the first slot after the header. It must match the start passed to
        // GetParamsAndPositions in GetLfData, or a round trip shifts every list value.
        int index = 10;
        BuildListOfParams(ref index, dataArray);
        BuildListOfPositions(ref index, dataArray);
    }

    public override void InitializeSif(double[] dataArray)
    {
        Initialize(dataArray);
    }

    #endregion
}
