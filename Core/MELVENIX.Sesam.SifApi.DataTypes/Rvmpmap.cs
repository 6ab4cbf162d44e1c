/*
 * Converts the RVMPMAP card. Imem and Npos follow Nfield, then Npos blocks, each holding Ipos, a
 * property count Nposprp and that many pairs of parameter id and value. Initialize parses the
 * blocks into a private PosMap list with one running index, and GetLfData writes them back in the
 * same order.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes;

[Serializable]
[DebuggerDisplay("Nfield = {Nfield}   Imem = {Imem}   Npos = {Npos}")]
public class Rvmpmap
    : Card
{
    #region Constructors and Destructors

    public Rvmpmap()
        : base("RVMPMAP ")
    {
    }

    #endregion
    #region Public Properties

    public int Imem { get; protected set; }

    public int Npos { get; protected set; }

    #endregion
    #region Public Methods and Operators

    public override double[] GetLfData()
    {
        // Nfield must equal 3 plus 2 + 2 × Nposprp for each block. One position with four
        // properties needs 3 + 2 + 8 = 13 slots.
        double[] dataArray = new double[Nfield];
        dataArray[0] = Nfield;
        dataArray[1] = Imem;
        dataArray[2] = Npos;

        int index = 3;

        foreach (PosMap posMap in _listOfPosMaps)
        {
            dataArray[index++] = posMap.Ipos;
            dataArray[index++] = posMap.Nposprp;

            // Pairs are written from the Properties list, while Nposprp is copied as stored, so
            // the two must agree for a round trip.
            foreach (IParams property in posMap.Properties)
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
        Imem = (int)dataArray[1];
        Npos = (int)dataArray[2];
        int index = 3;

        _listOfPosMaps = new List<PosMap>(Npos);
        for (int i = 0; i < Npos; i++)
        {
            // Ipos and Nposprp are read before the pairs because the count decides how many pairs
            // follow.
            PosMap posMap = new()
            {
                Ipos = (int)dataArray[index++],
                Nposprp = (int)dataArray[index++]
            };

            posMap.Properties = new List<IParams>(posMap.Nposprp);
            for (int j = 0; j < posMap.Nposprp; j++)
            {
                Params property = new()
                {
                    Iparam = (int)dataArray[index++],
                    Param = dataArray[index++]
                };

                posMap.Properties.Add(property);
            }

            _listOfPosMaps.Add(posMap);
        }
    }

    public override void InitializeSif(double[] dataArray)
    {
        Initialize(dataArray);
    }

    /// <summary>
    /// Set only by Initialize. GetLfData enumerates it and needs it non-null.
    /// </summary>
    private List<PosMap> _listOfPosMaps;

    #endregion
}
