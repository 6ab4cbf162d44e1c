using System;
using System.Linq;
using System.Runtime.CompilerServices;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes;

/// <summary>
/// Record RDMLFACT, stored flat as [Nfield, Ires, Irdva, Mlf...]; the same array serves both the lf
/// and the Sif form.
/// </summary>
[Serializable]
public class Rdmlfact : RvValuesBase, IByValueComparable<Rdmlfact>
{
    public Rdmlfact()
        : base("RDMLFACT")
    {
    }

    /// <summary>
    /// Pointing to the data record RDNODRES that is created by this data record
    /// </summary>
    [OutputRef(typeof(Rdnodres))]
    public int Irdva { get; set; }

    /// <summary>
    /// Mass lumping factors (fractions of the total mass) corresponding to the
    /// partial degrees of freedom which are defined on load data record RDJOINT.
    ///
    /// Note 1: The sum of the mass lumping factors shall be 1.0. This ensures that the total mass of the lumped mass model is identical to the total mass of the
    /// consistent mass model.
    ///
    /// Note 2: MLF will normally be applied to translational partial degrees of freedom only. No rotational DOF`s will however cause no error, but have no meaning.
    /// </summary>
    public double[] Mlf { get; protected set; }

    /// <summary>
    /// The first three fields are Nfield, Ires and Irdva, so a record with Nfield = 7 holds 4 mass
    /// lumping factors.
    /// </summary>
    public int Ncomp => Nfield - 3;

    public bool CompareToByValue(Rdmlfact compareTo)
    {
        // Only the factors are compared; Ires and Irdva do not affect equality.
        return Mlf.CompareByValue(compareTo.Mlf);
    }

    /// <summary>Returns the lf format of data.</summary>
    public override double[] GetLfData()
    {
        // Nfield is the full array length, so the factors take positions 3 to Nfield - 1.
        var dataArray = new double[Nfield];
        dataArray[0] = Nfield;
        dataArray[1] = Ires;
        dataArray[2] = Irdva;
        for (int i = 0; i < Ncomp; i++)
        {
            dataArray[3 + i] = Mlf[i];
        }

        return dataArray;
    }

    /// <summary>Returns the Sif double[] format of data.</summary>
    public override double[] GetSifDataArray()
    {
        return GetLfData();
    }

    /// <summary>Dataarray must be from a lf format if this method should succeed.</summary>
    ///<param name="dataArray">Must be in lf format.</param>
    public override void Initialize(double[] dataArray)
    {
        // Nfield must be read first, since Ncomp, and with it the size of Mlf, is derived from it.
        Nfield = (int)dataArray[0];
        Ires = (int)dataArray[1];
        Irdva = (int)dataArray[2];

        // Mlf is replaced by a new array, so a record can be initialized again with a different
        // length.
        Mlf = new double[Ncomp];
        for (int i = 0; i < Ncomp; i++)
        {
            Mlf[i] = dataArray[3 + i];
        }
    }

    public override void InitializeSif(double[] dataArray)
    {
        Initialize(dataArray);
    }
}
