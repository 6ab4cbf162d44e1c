/*
 * Declares the RVNODACC card as a thin subclass of RvNodeResults. Each constructor only forwards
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
public class Rvnodacc
    : RvNodeResults
{
    #region Constructors and Destructors

    public Rvnodacc()
        : base("RVNODACC")
    {
    }

    public Rvnodacc(IEnumerable<float> data)
        : base(data, "RVNODACC")
    {
    }

    public Rvnodacc(bool complex, double[] dataArray)
        : base(complex, dataArray, "RVNODACC")
    {
    }

    public Rvnodacc(int icompl)
        : base(icompl, "RVNODACC")
    {
    }

    #endregion
}
