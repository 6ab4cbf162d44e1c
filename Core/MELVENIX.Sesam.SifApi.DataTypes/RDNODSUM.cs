using System;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes;

/// <summary>
/// Record RDNODSUM for summed node components, using the layout of the base class.
/// </summary>
[Serializable]
[System.Diagnostics.DebuggerDisplay("Ircomp = {Ircomp}   Lenrec = {Lenrec}")]
public class Rdnodsum : RdNodBase, IByValueComparable<Rdnodsum>
{
    public Rdnodsum()
        : base("RDNODSUM")
    {
    }

    /// <summary>
    /// Unique reference number of rdnodsum records. It is manually specified by the user for the convenience of pointing to the proper data in set of:
    /// RDSUM;
    ///
    /// Range: Ircomp > 0 (positive integer).
    /// </summary>
    [InputRef(typeof(Rdnodsum))]
    public int Ircomp
    {
        // Ircomp is an alias of Iref, so setting either one changes both.
        get => Iref;
        set => Iref = value;
    }

    public bool CompareToByValue(Rdnodsum compareTo)
    {
        return base.CompareToByValue(compareTo);
    }
}
