using System;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes;

/// <summary>
/// Record RDNODREA for reaction components, using the layout of the base class.
/// </summary>
[Serializable]
public class Rdnodrea : RdNodBase, IByValueComparable<Rdnodrea>
{
    public Rdnodrea()
        : base("RDNODREA")
    {
    }

    /// <summary>
    /// Unique reference number of RDNODREA. Range IRREA: >0 (positive integer)
    /// </summary>
    [InputRef(typeof(Rdnodrea))]
    public int Irrea
    {
        // Irrea is an alias of Iref.
        get => Iref;
        set => Iref = value;
    }

    public bool CompareToByValue(Rdnodrea compareTo)
    {
        return base.CompareToByValue(compareTo);
    }
}
