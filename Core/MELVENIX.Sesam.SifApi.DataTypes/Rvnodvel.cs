/*
 * Declares the RVNODVEL card as a thin subclass of RvNodeResults. Each constructor only forwards
 * its arguments together with that card name, so parsing, layout and comparison all come from the
 * base classes.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes;

[Serializable]
[DebuggerDisplay("Ires = {Ires}   Iinod = {Iinod}   Itrans = {Itrans}   Icompl = {Icompl}   Irdva = {Irdva}")]
public class Rvnodvel
    : RvNodeResults
{
    #region Constructors and Destructors

    public Rvnodvel()
        : base("RVNODVEL")
    {
    }

    public Rvnodvel(IEnumerable<float> data)
        : base(data, "RVNODVEL")
    {
    }

    public Rvnodvel(bool complex, double[] dataArray)
        : base(complex, dataArray, "RVNODVEL")
    {
    }

    public Rvnodvel(int icompl)
        : base(icompl, "RVNODVEL")
    {
    }

    #endregion
}
