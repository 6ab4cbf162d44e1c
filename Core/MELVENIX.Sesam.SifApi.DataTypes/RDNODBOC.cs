using System;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes;

/// <summary>
/// Record RDNODBOC; the boundary condition component list is the shared Icomp.
/// </summary>
[Serializable]
public class Rdnodboc : RdNodBase, IByValueComparable<Rdnodboc>
{
    public Rdnodboc()
        : base("RDNODBOC")
    {
    }

    /// <summary>
    /// Unique reference number of RDNODBOCs. Manually specified by the user for the convenience pointing to the proper data in the BOUNDary CONdition (boc) set.
    ///
    /// Range of IRBOC: >0 (positive integer).
    /// </summary>
    [InputRef(typeof(Rdnodboc))]
    public int Irboc
    {
        // Irboc is an alias of Iref, so setting either one changes both.
        get => Iref;
        set => Iref = value;
    }

    /// <summary>
    /// Component reference numbers. The numbers may vary between 1 and 6 corresponding to displacements in x, y, z and rotations in xy, yz and zx respectively.
    ///
    /// Range of IBOCTYP: 1... 6
    /// </summary>
    public int[] Iboctyp => Icomp;

    public bool CompareToByValue(Rdnodboc compareTo)
    {
        return base.CompareToByValue(compareTo);
    }
}
