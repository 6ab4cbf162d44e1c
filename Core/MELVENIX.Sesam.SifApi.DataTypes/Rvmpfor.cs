/*
 * Converts the RVMPFOR card using the same result-block layout as RVMPCCR but a shorter header.
 * Ilc, Imem and Npos follow Nfield, so the blocks begin at index 4. Each block holds Ipos, Iname,
 * Ijoint, Nposval and Nposval pairs of parameter id and value. Initialize builds the private
 * PosRes list from them, and GetLfData writes the list back in the same order.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes;

[Serializable]
[DebuggerDisplay("Nfield = {Nfield}   Ilc = {Ilc}   Imem = {Imem}   Npos = {Npos}")]
public class Rvmpfor
    : Card
{
    #region Constructors and Destructors

    public Rvmpfor()
        : base("RVMPFOR ")
    {
    }

    #endregion
    #region Public Properties

    public int Ilc { get; protected set; }

    public int Imem { get; protected set; }

    public int Npos { get; protected set; }

    #endregion
    #region Public Methods and Operators

    public override double[] GetLfData()
    {
        // With Npos 2 and Nposval 3 for both positions, Nfield must be 4 + 2 × (4 + 6) = 24. A
        // smaller value throws IndexOutOfRangeException, and a larger one leaves trailing zeros.
        double[] dataArray = new double[Nfield];
        dataArray[0] = Nfield;
        dataArray[1] = Ilc;
        dataArray[2] = Imem;
        dataArray[3] = Npos;

        int index = 4;

        foreach (PosRes result in _listOfResults)
        {
            dataArray[index++] = result.Ipos;
            dataArray[index++] = result.Iname;
            dataArray[index++] = result.Ijoint;
            dataArray[index++] = result.Nposval;

            // Values are written from the Res list itself, while Nposval is copied as stored, so
            // the two must match for Initialize to read the array back.
            foreach (IParams property in result.Res)
            {
                dataArray[index++] = property.Iparam;
                dataArray[index++] = property.Param;
            }
        }

        return dataArray;
    }

    public override double[] GetSifDataArray()
    {
        return GetLfData();
    }

    public override void Initialize(double[] dataArray)
    {
        Nfield = (int)dataArray[0];
        Ilc = (int)dataArray[1];
        Imem = (int)dataArray[2];
        Npos = (int)dataArray[3];
        int index = 4;

        // Npos and each Nposval come straight from the data and size the lists. A negative count
        // makes the List constructor throw ArgumentOutOfRangeException.
        _listOfResults = new List<PosRes>(Npos);
        for (int i = 0; i < Npos; i++)
        {
            PosRes PosRes = new()
            {
                Ipos = (int)dataArray[index++],
                Iname = (int)dataArray[index++],
                Ijoint = (int)dataArray[index++],
                Nposval = (int)dataArray[index++]
            };

            PosRes.Res = new List<IParams>(PosRes.Nposval);
            for (int j = 0; j < PosRes.Nposval; j++)
            {
                Params property = new()
                {
                    Iparam = (int)dataArray[index++],
                    Param = dataArray[index++]
                };

                PosRes.Res.Add(property);
            }

            _listOfResults.Add(PosRes);
        }
    }

    public override void InitializeSif(double[] dataArray)
    {
        Initialize(dataArray);
    }

    /// <summary>
    /// Created only by Initialize. GetLfData enumerates it, so it needs Initialize to run first.
    /// </summary>
    private List<PosRes> _listOfResults;

    #endregion
}
