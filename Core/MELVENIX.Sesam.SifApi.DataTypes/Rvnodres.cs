/*
 * Holds the shared logic for nodal result cards. RvNodalValuesBase reads a five-value header and
 * then the values from StartIndex. Values are one double each, or interleaved real and imaginary
 * parts when Icompl is nonzero. Count is derived from Nfield and Icompl, so Icompl must be set
 * before Initialize or GetLfData run. RvNodeResults fixes Icompl in its constructors and then
 * calls Initialize, and the thin card classes only pass their card names through.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MELVENIX.Sesam.SifApi.DataTypes;

[DebuggerDisplay("Ires = {Ires}   Iinod = {Iinod}   Itrans = {Itrans}   Icompl = {Icompl}   Irdva = {Irdva}")]
public class RvNodeResults
    : RvNodalValuesBase
{
    #region Constructors and Destructors

    public RvNodeResults(string name)
        : base(name)
    {
        Icompl = 0;
    }

    public RvNodeResults(IEnumerable<float> data, string name)
        : base(name)
    {
        Icompl = 0;
        // The float values are widened to double before parsing, and Icompl is set to 0 first so
        // that Count is derived for real data.
        Initialize(data.Select(value => (double)value).ToArray());
    }

    public RvNodeResults(bool complex, double[] dataArray, string name)
        : base(name)
    {
        Icompl = complex ? 1 : 0;
        Initialize(dataArray);
    }

    public RvNodeResults(int icompl, string name)
        : base(name)
    {
        Icompl = ValidateIcompl(icompl);
    }

    #endregion
    #region Public Methods and Operators

    /// <summary>
    /// Sealed so that the Initialize call made from the constructors always runs this base logic. A
    /// derived override would otherwise run before the derived constructor body.
    /// </summary>
    public sealed override void Initialize(double[] dataArray)
    {
        base.Initialize(dataArray);
    }

    #endregion
}

[Serializable]
[DebuggerDisplay("Ires = {Ires}   Iinod = {Iinod}   Itrans = {Itrans}   Icompl = {Icompl}   Irdva = {Irdva}")]
public abstract class RvNodalValuesBase
    : RvValuesBase
{
    #region Constructors and Destructors

    protected RvNodalValuesBase(string name)
        : base(name)
    {
    }

    #endregion
    #region Public Properties

    [InputRef(typeof(Gnode))]
    public int Iinod { get; set; }

    public int Itrans { get; protected set; }

    /// <summary>
    /// Irdva is another name for Ref1. Both read and write the value held at dataArray[3].
    /// </summary>
    [OutputRef(typeof(Rdnodres))]
    public int Irdva
    {
      get => Ref1;
      set => Ref1 = value;
    }

    public virtual int StartIndex => 5;

    public double[] Imag { get; protected set; }

    public virtual int Count => (Nfield - StartIndex) / (Icompl + 1);

    public bool HasLocalTransformation { get; set; }

    public double[] Real { get; protected set; }

    public int Ref1 { get; set; }

    #endregion
    #region Public Methods and Operators

    public override void SetComplex(int complex)
    {
        Icompl = ValidateIcompl(complex);
    }

    public override bool Compare(Card card)
    {
        if (card is not RvNodalValuesBase other)
        {
            return false;
        }

        // Only this card's Icompl is passed to the vector comparison. The other card's Icompl is
        // not compared on its own.
        return Nfield == other.Nfield
               && Ires == other.Ires
               && Iinod == other.Iinod
               && Ref1 == other.Ref1
               && Itrans == other.Itrans
               && HelpersStatic.CompareComplexVectors(Icompl, Real, other.Real, Imag, other.Imag);
    }

    /// <summary>
    /// The key pairs Ires with Iinod, so two cards for the same node under different Ires values
    /// get different keys.
    /// </summary>
    public override Core.ComparablePair<int> GetTheDoubleIntIndex()
    {
        return new Core.ComparablePair<int>(Ires, Iinod);
    }

    #endregion

    public override double[] GetLfData()
    {
        double[] dataArray = new double[Nfield];

        dataArray[0] = Nfield;
        dataArray[1] = Ires;
        dataArray[2] = Iinod;
        dataArray[3] = Ref1;
        dataArray[4] = Itrans;

        FillDataArray(dataArray);

        return dataArray;
    }

    public override double[] GetSifDataArray()
    {
        throw new NotImplementedException("RvNodalValuesBase.GetSifDataArray()");
    }

    public override void Initialize(double[] dataArray)
    {
        // The sign check runs on the raw double before any cast. An empty array throws
        // IndexOutOfRangeException here instead.
        if (dataArray[0] < 0)
        {
            throw new ArgumentOutOfRangeException("RvNodalValuesBase.Initialize(): First parameter of dataArray has to be a positive number.");
        }

        Nfield = (int)dataArray[0];
        Ires = (int)dataArray[1];
        Iinod = (int)dataArray[2];
        Ref1 = (int)dataArray[3];
        Itrans = (int)dataArray[4];

        FillRealAndComplex(dataArray);
    }

    public override void InitializeSif(double[] dataArray)
    {
        Initialize(dataArray);
    }

    protected virtual void FillRealAndComplex(double[] dataArray)
    {
        HasLocalTransformation = Itrans == 1;
        // Worked layout: StartIndex 5, Icompl 1 and Nfield 29 give Count 12. Real[0] comes from
        // index 5 and Imag[0] from 6, while Real[11] and Imag[11] come from 27 and 28.
        var offSetFactor = Icompl == 0 ? 1 : 2;
        Real = new double[Count];
        for (var i = 0; i < Count; i++)
        {
            Real[i] = dataArray[StartIndex + i * offSetFactor];
        }

        // When Icompl is 0, Imag is not assigned here.
        if (Icompl != 0)
        {
            Imag = new double[Count];
            for (var i = 0; i < Count; i++)
            {
                Imag[i] = dataArray[StartIndex + 1 + i * offSetFactor];
            }
        }
    }

    protected virtual void FillDataArray(double[] dataArray)
    {
        // Uses the same offsets as FillRealAndComplex to write Real and Imag back. Real, and for
        // complex data Imag, must hold at least Count elements.
        int offSetFactor = Icompl == 0 ? 1 : 2;
        for (int i = 0; i < Count; i++)
        {
            dataArray[StartIndex + i * offSetFactor] = Real[i];
        }

        if (Icompl != 0)
        {
            for (int i = 0; i < Count; i++)
            {
                dataArray[StartIndex + 1 + i * offSetFactor] = Imag[i];
            }
        }
    }

    public static int GetSizeIn4BytesWords(int icompl = 0)
    {
        // Returns 17 for icompl 0 and 29 for 1, the Nfield values that make Count 12 with the base
        // StartIndex of 5.
        return 5 + (12 * (icompl + 1));
    }
}
