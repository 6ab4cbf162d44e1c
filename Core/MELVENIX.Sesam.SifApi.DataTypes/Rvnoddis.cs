/*
 * Declares the RVNODDIS card as a thin subclass of RvNodeResults. Each constructor only forwards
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
public class Rvnoddis
    : RvNodeResults
{
    #region Constructors and Destructors

    public Rvnoddis()
        : base("RVNODDIS")
    {
    }

    public Rvnoddis(IEnumerable<float> data)
        : base(data, "RVNODDIS")
    {
    }

    public Rvnoddis(bool complex, double[] dataArray)
        : base(complex, dataArray, "RVNODDIS")
    {
    }

    public Rvnoddis(int icompl)
        : base(icompl, "RVNODDIS")
    {
    }

    #endregion
}
