/*
 * Holds one node's number and X, Y, Z coordinates, and moves them between two flat double layouts.
 * The LF layout carries the field count at index 0 and the node number at index 1; the SIF layout
 * drops that count, so the node number sits at index 0. Initialize and GetLfData handle the LF
 * form, InitializeSif and GetSifDataArray the SIF form, and both readers pad missing trailing
 * coordinates with zero. The remaining methods are geometry helpers: translation, distance,
 * difference vectors and a fixed-width text dump.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes;

/// <summary>
/// Representation of a Sesam node coordinate card
/// </summary>
[DebuggerDisplay("Id = {Nodeno}   X = {Xcoord}   Y = {Ycoord}   Z = {Zcoord}")]
[Serializable]
public class Gcoord : Card
{
    /// <summary>
    /// Builds a new dictionary under the same keys, taking the node number from Data[1] and x, y, z
    /// from Data[2] to Data[4]. Convert.ToInt32 rounds a fractional node number to the nearest
    /// integer, with ties going to even, whereas the (int) casts in Initialize truncate.
    /// </summary>
    public static SortedDictionary<int, Gcoord> ConvertSortedListOfISifCard(SortedDictionary<int, ISifData> sortedListOfSifGcoord)
    {
        var r = new SortedDictionary<int, Gcoord>();
        foreach (var kvp in sortedListOfSifGcoord)
        {
            r.Add(kvp.Key, new Gcoord(
                Convert.ToInt32(kvp.Value.Data[1])
                , kvp.Value.Data[2] // x
                , kvp.Value.Data[3] // y
                , kvp.Value.Data[4] // z
                ));
        }
        return r;
    }

    public Gcoord() : base("GCOORD  ")
    {
    }

    public Gcoord(int nodeNumber, double x, double y, double z = 0d) : base("GCOORD  ")
    {
        Nodeno = nodeNumber;
        Xcoord = x;
        Ycoord = y;
        Zcoord = z;
    }

    /// <summary>
    /// With isSifData the node number comes from index 0 and exactly four values are read, so a
    /// shorter array throws IndexOutOfRangeException here rather than being zero-padded. Otherwise
    /// the array goes to Initialize in the LF layout.
    /// </summary>
    public Gcoord(double[] data, bool isSifData = true) : base("GCOORD  ")
    {
        if (isSifData)
        {
            this.Nodeno = Convert.ToInt32(data[0]);
            this.Xcoord = data[1];
            this.Ycoord = data[2];
            this.Zcoord = data[3];
        }
        else
        {
            this.Initialize(data);
        }
    }

    /// <summary>
    /// Widens each float to double and reads the result in the LF layout, so the list's first
    /// element is treated as the field count and skipped.
    /// </summary>
    public Gcoord(List<float> data) : base("GCOORD  ")
    {
        this.Initialize(data.Select(i => (double)i).ToArray());
    }

    public Gcoord(Gcoord gcoord) : base("GCOORD  ")
    {
        Nodeno = gcoord.Nodeno;
        Xcoord = gcoord.Xcoord;
        Ycoord = gcoord.Ycoord;
        Zcoord = gcoord.Zcoord;
    }

    /// <summary>
    /// Values past the third are ignored and a shorter array is padded with zeros, e.g. {2.0, 3.0}
    /// gives (2, 3, 0) and an empty array gives the origin.
    /// </summary>
    public Gcoord(int nodeno, double[] coord) : base("GCOORD  ")
    {
        Nodeno = nodeno;
        if (coord.Length > 2)
        {
            Xcoord = coord[0];
            Ycoord = coord[1];
            Zcoord = coord[2];
        }
        else
        {
            if (coord.Length == 0)
            {
                Xcoord = 0d;
                Ycoord = 0d;
                Zcoord = 0d;
            }
            else
            {
                if (coord.Length == 1)
                {
                    Xcoord = coord[0];
                    Ycoord = 0d;
                    Zcoord = 0d;
                }
                else
                {
                    if (coord.Length == 2)
                    {
                        Xcoord = coord[0];
                        Ycoord = coord[1];
                        Zcoord = 0d;
                    }
                    else
                    {
                        throw new InvalidOperationException("Gcoord.Gcoord -- Incomplete data - cannot build node coordinate");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Node number
    /// </summary>
    public int Nodeno { get; set; }

    /// <summary>
    /// X coordinate value
    /// </summary>
    public double Xcoord { get; set; }

    /// <summary>
    /// Y coordinate value
    /// </summary>
    public double Ycoord { get; set; }

    /// <summary>
    /// Z coordinate value
    /// </summary>
    public double Zcoord { get; set; }

    /// <summary>
    /// Writes a header row, then one value row with the node number right-aligned in 8 characters
    /// and each coordinate in 16. Invariant culture makes 1.5 print as 1.50000000E+00 in any
    /// locale.
    /// </summary>
    public void Write(StreamWriter sw)
    {
        sw.Write("  Nodeno  ");
        sw.Write("     X          ");
        sw.Write("     Y          ");
        sw.Write("     Z          ");
        sw.WriteLine();
        sw.Write(string.Format(CultureInfo.InvariantCulture, "{0:0}", this.Nodeno).PadLeft(8));
        sw.Write(string.Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", this.Xcoord).PadLeft(16));
        sw.Write(string.Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", this.Ycoord).PadLeft(16));
        sw.Write(string.Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", this.Zcoord).PadLeft(16));
        sw.WriteLine();
    }

    public void UpdateCoordinates(double dx, double dy, double dz)
    {
        this.Xcoord += dx;
        this.Ycoord += dy;
        this.Zcoord += dz;
    }

    /// <summary>
    /// Euclidean distance, e.g. from (0, 0, 0) to (3, 4, 0) the squares 9 + 16 + 0 give 5.
    /// </summary>
    public double DistanceToOtherPoint(Gcoord otherPoint)
    {
        return Math.Sqrt(
            Math.Pow(this.Xcoord - otherPoint.Xcoord, 2) + Math.Pow(this.Ycoord - otherPoint.Ycoord, 2) + Math.Pow(this.Zcoord - otherPoint.Zcoord, 2));
    }

    /// <summary>
    /// Index 0 is not read, and index 1 is truncated to the node number. Five or more values fill
    /// all coordinates and ignore the extras, two to four fill what is present and zero the rest,
    /// and zero or one value throws.
    /// </summary>
    public override sealed void Initialize(double[] dataArray)
    {
        if (dataArray.Length > 4)
        {
            this.Nodeno = (int)dataArray[1];
            this.Xcoord = dataArray[2];
            this.Ycoord = dataArray[3];
            this.Zcoord = dataArray[4];
            return;
        }

        if (dataArray.Length == 2)
        {
            Nodeno = (int)dataArray[1];
            this.Xcoord = 0d;
            this.Ycoord = 0d;
            this.Zcoord = 0d;
        }

        else if (dataArray.Length == 3)
        {
            Nodeno = (int)dataArray[1];
            this.Xcoord = dataArray[2];
            this.Ycoord = 0d;
            this.Zcoord = 0d;
        }

        else if (dataArray.Length == 4)
        {
            Nodeno = (int)dataArray[1];
            this.Xcoord = dataArray[2];
            this.Ycoord = dataArray[3];
            this.Zcoord = 0d;
        }
        else
        {
            throw new InvalidOperationException("Gcoord.Initialize -- Incomplete data - cannot build node coordinate");
        }
    }

    /// <summary>
    /// Same rules as Initialize, shifted down one index: one to three values zero-pad, four or more
    /// fill all, and an empty array throws.
    /// </summary>
    public override void InitializeSif(double[] dataArray)
    {
        if (dataArray.Length > 3)
        {
            this.Nodeno = (int)dataArray[0];
            this.Xcoord = dataArray[1];
            this.Ycoord = dataArray[2];
            this.Zcoord = dataArray[3];
            return;
        }

        if (dataArray.Length == 1)
        {
            Nodeno = (int)dataArray[0];
            this.Xcoord = 0d;
            this.Ycoord = 0d;
            this.Zcoord = 0d;
        }

        else if (dataArray.Length == 2)
        {
            Nodeno = (int)dataArray[0];
            this.Xcoord = dataArray[1];
            this.Ycoord = 0d;
            this.Zcoord = 0d;
        }

        else if (dataArray.Length == 3)
        {
            Nodeno = (int)dataArray[0];
            this.Xcoord = dataArray[1];
            this.Ycoord = dataArray[2];
            this.Zcoord = 0d;
        }
        else
        {
            throw new InvalidOperationException("Gcoord.InitializeSif -- Incomplete data - cannot build node coordinate");
        }
    }

    /// <summary>
    /// Also sets Nfield to 5 as a side effect. The returned [5, node, x, y, z], read back through
    /// Initialize, restores the same values.
    /// </summary>
    public override double[] GetLfData()
    {
        this.Nfield = 5;
        var ldata = new double[this.Nfield];
        ldata[0] = this.Nfield;
        ldata[1] = Nodeno;
        ldata[2] = this.Xcoord;
        ldata[3] = this.Ycoord;
        ldata[4] = this.Zcoord;
        return ldata;
    }

    /// <summary>
    /// Sets Nfield to 5 as well, then returns the four values without the count, which is the
    /// layout InitializeSif reads.
    /// </summary>
    public override double[] GetSifDataArray()
    {
        this.Nfield = 5;
        var ldata = new double[this.Nfield - 1];
        ldata[0] = Nodeno;
        ldata[1] = this.Xcoord;
        ldata[2] = this.Ycoord;
        ldata[3] = this.Zcoord;
        return ldata;
    }

    /// <summary>
    /// Returns a new array on each call, so changing it does not move the node; SetCoordinateVector
    /// writes values back.
    /// </summary>
    public double[] GetCoordinateVector()
    {
        return [this.Xcoord, this.Ycoord, this.Zcoord];
    }

    /// <summary>
    /// Needs at least three elements; anything after index 2 is ignored.
    /// </summary>
    public void SetCoordinateVector(double[] vec)
    {
        this.Xcoord = vec[0];
        this.Ycoord = vec[1];
        this.Zcoord = vec[2];
    }

    /// <summary>
    /// Difference from node1 to node2, e.g. (1, 1, 0) to (4, 5, 0) gives (3, 4, 0).
    /// </summary>
    public static Point GetVector(Gcoord node1, Gcoord node2)
    {
        return new Point(node2.Xcoord - node1.Xcoord, node2.Ycoord - node1.Ycoord, node2.Zcoord - node1.Zcoord);
    }
}
