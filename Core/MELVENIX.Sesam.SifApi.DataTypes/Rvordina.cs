/*
 * Converts the RVORDINA card. Nfield, Idlsto, Indxls and Icompl come first, then Nvalues values.
 * The values are plain doubles when Icompl is 0, or interleaved real and imaginary pairs when it
 * is 1. Initialize validates Icompl before allocating the arrays, and GetLfData writes the same
 * interleaved layout back.
 */
#nullable disable
using System;

namespace MELVENIX.Sesam.SifApi.DataTypes;

[Serializable]
public class Rvordina
    : Card
{
    #region Constructors and Destructors

    public Rvordina()
        : base("RVORDINA")
    {
    }

    #endregion
    #region Public Properties

    [InputRef(typeof(Rdseries))]
    public int Idlsto { get; set; }

    [InputRef]
    public int Indxls { get; set; }

    public double[] Ivalue { get; private set; }

    public int Icompl { get; private set; }

    /// <summary>
    /// For Nfield 10 and Icompl 1 this is 3. Value then comes from indices 4, 6 and 8, and Ivalue
    /// from 5, 7 and 9.
    /// </summary>
    public int Nvalues => (Nfield - 4) / (Icompl + 1);

    public double[] Value { get; private set; }

    #endregion
    #region Public Methods and Operators

    public override double[] GetLfData()
    {
        double[] dataArray = new double[Nfield];
        dataArray[0] = Nfield;
        dataArray[1] = Idlsto;
        dataArray[2] = Indxls;
        dataArray[3] = Icompl;

        // Ivalue is read only when Icompl is nonzero, so for real data it may stay null without
        // harm.
        for (int i = 0; i < Nvalues; ++i)
        {
            dataArray[4 + (i * (Icompl + 1))] = Value[i];
            if (Icompl != 0)
            {
                dataArray[5 + (i * (Icompl + 1))] = Ivalue[i];
            }
        }

        return dataArray;
    }

    public override double[] GetSifDataArray()
    {
        throw new NotImplementedException("Rvordina.GetSifDataArray()");
    }

    public override void Initialize(double[] dataArray)
    {
        Nfield = (int)dataArray[0];
        Idlsto = (int)dataArray[1];
        Indxls = (int)dataArray[2];

        // Icompl is checked before Nvalues is used, because Nvalues divides by Icompl + 1 and any
        // value other than 0 or 1 would break the stride.
        var icompl = (int)dataArray[3];
        if (icompl is not (0 or 1))
            throw new ArgumentOutOfRangeException(nameof(icompl), icompl, "Icompl must be 0 (real) or 1 (complex).");
        Icompl = icompl;

        Value = new double[Nvalues];
        if (Icompl != 0)
        {
            Ivalue = new double[Nvalues];
        }

        for (int i = 0; i < Nvalues; ++i)
        {
            Value[i] = dataArray[4 + ((1 + Icompl) * i)];
            if (Icompl != 0)
            {
                Ivalue[i] = dataArray[5 + ((1 + Icompl) * i)];
            }
        }
    }

    public override void InitializeSif(double[] dataArray)
    {
        throw new NotImplementedException("Rvordina.InitializeSif()");
    }

    #endregion
}
