/*
 * Converts the RVMPCCR card. Four header integers follow Nfield, then Npos result blocks. Each
 * block holds Ipos, Iname, Ijoint, a value count Nposval and that many pairs of parameter id and
 * value. Initialize parses the blocks into a private PosRes list with one running index. GetLfData
 * writes that list back in the same order, so it needs Initialize to run first.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes;

[Serializable]
[DebuggerDisplay("Nfield = {Nfield}   Ilc = {Ilc}   Imem = {Imem}   Imccnom = {Imccnom}   Npos = {Npos}")]
public class Rvmpccr
    : Card
{
    #region Constructors and Destructors

    /// <summary>
    /// The name passed to the base has a trailing space, which pads it to eight characters like the
    /// other card names.
    /// </summary>
    public Rvmpccr()
        : base("RVMPCCR ")
    {
    }

    #endregion
    #region Public Properties

    public int Ilc { get; protected set; }

    public int Imem { get; protected set; }

    public int Imccnom { get; protected set; }

    public int Npos { get; protected set; }

    #endregion
    #region Public Methods and Operators

    public override double[] GetLfData()
    {
        // Each result block takes 4 + 2 × Nposval slots. Two positions with three values each give
        // 5 + 2 × (4 + 6) = 25, which Nfield must equal.
        double[] dataArray = new double[Nfield];
        dataArray[0] = Nfield;
        dataArray[1] = Ilc;
        dataArray[2] = Imem;
        dataArray[3] = Imccnom;
        dataArray[4] = Npos;

        int index = 5;

        foreach (PosRes result in _listOfResults)
        {
            dataArray[index++] = result.Ipos;
            dataArray[index++] = result.Iname;
            dataArray[index++] = result.Ijoint;
            dataArray[index++] = result.Nposval;

            // Values are written from the Res list itself, while Nposval is copied as stored, so
            // the two must agree for Initialize to read the array back.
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
        Imccnom = (int)dataArray[3];
        Npos = (int)dataArray[4];
        int index = 5;

        _listOfResults = new List<PosRes>(Npos);
        for (int i = 0; i < Npos; i++)
        {
            // The local reuses the type name PosRes. Inside the loop it refers to the object being
            // built, not the class.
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
    /// Filled only by Initialize and enumerated by GetLfData, which needs it non-null.
    /// </summary>
    private List<PosRes> _listOfResults;

    #endregion
}
