/*
 * Specialises the nodal value card for RVNODREA, whose header carries two reference fields, Irrea
 * and Irboc, where the base has Ref1. The extra slot moves the value data to index 6, so
 * StartIndex, Initialize and GetLfData are overridden. The real and imaginary packing still comes
 * from the base helpers.
 */
using System;

namespace MELVENIX.Sesam.SifApi.DataTypes;

[Serializable]
public class Rvnodrea
    : RvNodalValuesBase
{
    #region Constructors and Destructors

    public Rvnodrea()
        : base("RVNODREA")
    {
        Icompl = 0;
    }

    public Rvnodrea(int icompl)
        : base("RVNODREA")
    {
        Icompl = ValidateIcompl(icompl);
    }
    #endregion
    #region Public Properties

    public override int StartIndex => 6;

    /// <summary>
    /// With Nfield 18 and Icompl 0 this gives 12 values. With Icompl 1, the same 12 values need
    /// Nfield 30.
    /// </summary>
    public override int Count => (Nfield - StartIndex) / (Icompl + 1);

    [OutputRef(typeof(Rdnodrea))]
    public int Irrea { get; set; }

    [OutputRef(typeof(Rdnodboc))]
    public int Irboc { get; set; }

    #endregion
    #region Public Methods and Operators

    /// <summary>
    /// Icompl is not read from the array, so it must already be set by a constructor or SetComplex
    /// before this runs.
    /// </summary>
    public override void Initialize(double[] dataArray)
    {
        Nfield = (int)dataArray[0];
        Ires = (int)dataArray[1];
        Iinod = (int)dataArray[2];
        Irrea = (int)dataArray[3];
        Irboc = (int)dataArray[4];
        Itrans = (int)dataArray[5];

        FillRealAndComplex(dataArray);
    }

    public override void InitializeSif(double[] dataArray)
    {
        Initialize(dataArray);
    }

    public override double[] GetLfData()
    {
        double[] dataArray = new double[Nfield];

        dataArray[0] = Nfield;
        dataArray[1] = Ires;
        dataArray[2] = Iinod;
        dataArray[3] = Irrea;
        dataArray[4] = Irboc;
        dataArray[5] = Itrans;

        FillDataArray(dataArray);

        return dataArray;
    }

    #endregion
}
