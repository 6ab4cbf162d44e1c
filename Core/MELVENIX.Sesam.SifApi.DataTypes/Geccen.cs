/*
 * Holds one eccentricity number and its X, Y, Z offsets, read from either the LF layout, whose
 * index 0 is the field count, or the SIF layout without that count. The constructor's flag picks
 * InitializeSif or Initialize. Both readers zero-pad missing trailing offsets, throw when not even
 * the number is present, and finish by setting HasNonTrivialEccentricities. GetLfData and
 * GetSifDataArray rebuild the two layouts in the same field order.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes;

/// <summary>
/// Representation of a Sesam eccentricity card
/// </summary>
[DebuggerDisplay("Id = {Eccno}   Ex = {Ex}   Ey = {Ey}   Ez = {Ez}")]
[Serializable]
public class Geccen : Card
{
    /// <summary>
    /// Leaves every value at zero and HasNonTrivialEccentricities false until Initialize or
    /// InitializeSif is called.
    /// </summary>
    public Geccen() : base("GECCEN  ")
    {
    }

    public Geccen(double[] data, bool isSifData = true) : base("GECCEN  ")
    {
        if (isSifData)
        {
            this.InitializeSif(data);
        }
        else
        {
            this.Initialize(data);
        }
    }

    /// <summary>
    /// Set only by the two readers, and from Eccno alone: it is true when Eccno is greater than 0,
    /// whatever the offsets are. Changing Ex, Ey or Ez afterwards leaves it as it was.
    /// </summary>
    public bool HasNonTrivialEccentricities { get; private set; }

    /// <summary>
    /// Eccentricity number, cross-reference for Gbeam and Gbeaml cards
    /// </summary>
    public int Eccno { get; protected set; }

    /// <summary>
    /// Offset from element end to beam neutusl axis in the local x-direction
    /// </summary>
    public double Ex { get; set; }

    /// <summary>
    /// Offset from element end to beam neutusl axis in the local y-direction
    /// </summary>
    public double Ey { get; set; }

    /// <summary>
    /// Offset from element end to beam neutusl axis in the local z-direction
    /// </summary>
    public double Ez { get; set; }

    /// <summary>
    /// Index 0 is not read. Five or more values fill Eccno and all offsets, two to four zero-pad
    /// the missing offsets, and fewer than two throw; e.g. [3, 7, 0.5] gives Eccno 7 with offsets
    /// (0.5, 0, 0).
    /// </summary>
    public override sealed void Initialize(double[] dataArray)
    {
        if (dataArray.Length > 4)
        {
            Eccno = (int)dataArray[1];
            this.Ex = dataArray[2];
            this.Ey = dataArray[3];
            this.Ez = dataArray[4];
        }
        else
        {
            if (dataArray.Length == 2)
            {
                Eccno = (int)dataArray[1];
                this.Ex = 0d;
                this.Ey = 0d;
                this.Ez = 0d;
            }
            else
            {
                if (dataArray.Length == 3)
                {
                    Eccno = (int)dataArray[1];
                    this.Ex = dataArray[2];
                    this.Ey = 0d;
                    this.Ez = 0d;
                }
                else
                {
                    if (dataArray.Length == 4)
                    {
                        Eccno = (int)dataArray[1];
                        this.Ex = dataArray[2];
                        this.Ey = dataArray[3];
                        this.Ez = 0d;
                    }
                    else
                    {
                        throw new InvalidOperationException("Geccen.Initialize -- Incomplete data - cannot build eccentricity");
                    }
                }
            }
        }
        this.HasNonTrivialEccentricities = this.Eccno > 0;
    }

    /// <summary>
    /// Same layout one index lower: one to three values zero-pad, four or more fill all, and an
    /// empty array throws.
    /// </summary>
    public override sealed void InitializeSif(double[] dataArray)
    {
        if (dataArray.Length > 3)
        {
            Eccno = (int)dataArray[0];
            this.Ex = dataArray[1];
            this.Ey = dataArray[2];
            this.Ez = dataArray[3];
        }
        else
        {
            if (dataArray.Length == 1)
            {
                Eccno = (int)dataArray[0];
                this.Ex = 0d;
                this.Ey = 0d;
                this.Ez = 0d;
            }
            else
            {
                if (dataArray.Length == 2)
                {
                    Eccno = (int)dataArray[0];
                    this.Ex = dataArray[1];
                    this.Ey = 0d;
                    this.Ez = 0d;
                }
                else
                {
                    if (dataArray.Length == 3)
                    {
                        Eccno = (int)dataArray[0];
                        this.Ex = dataArray[1];
                        this.Ey = dataArray[2];
                        this.Ez = 0d;
                    }
                    else
                    {
                        throw new InvalidOperationException("Geccen.InitializeSif -- Incomplete data - cannot build eccentricity");
                    }
                }
            }
        }
        this.HasNonTrivialEccentricities = this.Eccno > 0;
    }

    /// <summary>
    /// The leading 5 is the LF field count, and unlike Gcoord this method does not touch Nfield.
    /// </summary>
    public override double[] GetLfData()
    {
        return [5, Eccno, this.Ex, this.Ey, this.Ez];
    }

    public override double[] GetSifDataArray()
    {
        return [Eccno, this.Ex, this.Ey, this.Ez];
    }
}
