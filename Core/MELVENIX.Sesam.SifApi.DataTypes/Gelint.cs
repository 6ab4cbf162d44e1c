using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes;

/// <summary>
/// Representation of a Sesam SIF/LF GELINT card
/// </summary>
[DebuggerDisplay("Id = {Intno}   Type = {Intype}   N1 = {N1}   N2 = {N2}   N3 = {N3}")]
[Serializable]
public class Gelint : Card
{
    /// <summary>
    /// The name argument is not stored. The record name is always the padded GELINT.
    /// </summary>
    public Gelint(string name) : base("GELINT  ")
    {
    }

    /// <summary>
    /// ID for the interface element
    /// </summary>
    public int Intno { get; private set; }

    /// <summary>
    /// Element type:
    /// 1=FIX flexible support,
    /// 2=PIN flexible support,
    /// 3=SLI flexible support
    /// 4=GCO flexible general connector
    /// </summary>
    public int Intype { get; private set; }

    /// <summary>
    /// First dimensionen dimension parameter
    /// </summary>
    public int N1 { get; private set; }

    /// <summary>
    /// Second dimensionen dimension parameter; number of nodes
    /// </summary>
    public int N2 { get; private set; }

    /// <summary>
    /// Third dimensionen dimension parameter; number of dig. passive
    /// </summary>
    public int N3 { get; private set; }

    /// <summary>
    /// Array of active critical DOFs
    /// </summary>
    public int[] croino { get; private set; }

    /// <summary>
    /// On output, the number of deg. passive (0) and active (1) for each node for the ACTIVE type interface element
    /// </summary>
    public double[] x { get; private set; }

    /// <summary>
    /// Record length depends on N2 and N3. For example, N2 = 3 and N3 = 2 give 6 + 3 + 6 = 15
    /// fields.
    /// </summary>
    public override void Initialize(double[] dataArray)
    {
        Intno = (int)dataArray[1];
        Intype = (int)dataArray[2];
        N1 = (int)dataArray[3];
        N2 = (int)dataArray[4];
        N3 = (int)dataArray[5];
        // Nfield is recomputed from the header, not taken from index 0. The Get methods size their
        // output from it.
        this.Nfield = 6 + N2 + (N2 * N3);
        this.croino = new int[N2];
        this.x = new double[N2 * N3];
        // The N2 DOF entries come first, then the N2 × N3 values of x, read in one continuous
        // pass.
        var j = 6;
        for (var i = 0; i < N2; i++)
        {
            this.croino[i] = Convert.ToInt32(dataArray[j++]);
        }
        for (var i = 0; i < N2 * N3; i++)
        {
            this.x[i] = dataArray[j++];
        }
    }

    public override void InitializeSif(double[] dataArray)
    {
        Intno = (int)dataArray[0];
        Intype = (int)dataArray[1];
        N1 = (int)dataArray[2];
        N2 = (int)dataArray[3];
        N3 = (int)dataArray[4];
        this.Nfield = 6 + N2 + (N2 * N3);
        this.croino = new int[N2];
        this.x = new double[N2 * N3];
        // SIF data starts one index earlier, but Nfield is kept in LF terms, which the SIF writer
        // accounts for by subtracting 1.
        var j = 5;
        for (var i = 0; i < N2; i++)
        {
            this.croino[i] = Convert.ToInt32(dataArray[j++]);
        }
        for (var i = 0; i < N2 * N3; i++)
        {
            this.x[i] = dataArray[j++];
        }
    }

    /// <summary>
    /// Requires a prior Initialize or InitializeSif call, because Nfield and both arrays are set
    /// only there.
    /// </summary>
    public override double[] GetLfData()
    {
        var ldata = new double[Nfield];
        ldata[0] = Nfield;
        ldata[1] = Intno;
        ldata[2] = Intype;
        ldata[3] = N1;
        ldata[4] = N2;
        ldata[5] = N3;
        var k = 6;
        for (var i = 0; i < N2; i++)
        {
            ldata[k++] = croino[i];
        }
        for (var i = 0; i < N2 * N3; i++)
        {
            ldata[k++] = x[i];
        }
        return ldata;
    }

    public override double[] GetSifDataArray()
    {
        // One entry shorter than the LF array, because the leading count is dropped.
        var ldata = new double[Nfield - 1];
        ldata[0] = Intno;
        ldata[1] = Intype;
        ldata[2] = N1;
        ldata[3] = N2;
        ldata[4] = N3;
        var k = 5;
        for (var i = 0; i < N2; i++)
        {
            ldata[k++] = croino[i];
        }
        for (var i = 0; i < N2 * N3; i++)
        {
            ldata[k++] = x[i];
        }
        return ldata;
    }
}
