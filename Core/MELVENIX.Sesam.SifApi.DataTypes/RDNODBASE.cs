/*
 * Holds a node-component record: a reference number, a count and that many integer component
 * numbers, stored in the lf layout [Nfield, Iref, Lenrec, component 1 … component Lenrec].
 * Initialize fills the properties from that layout and GetLfData writes them back in the same
 * order. Initialize must run before GetLfData, CompareToByValue or IsStandardComponents, because
 * all of them read Icomp. Derived record types give Iref their own name and pass their card name
 * through the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes;

[Serializable]
[System.Diagnostics.DebuggerDisplay("Iref = {Iref}   Lenrec = {Lenrec}")]
public abstract class RdNodBase : Card, IByValueComparable<RdNodBase>
{
    protected RdNodBase(string name)
        : base(name)
    {
    }

    public int[] Icomp { get; protected set; }

    public int Iref { get; set; }

    public int Lenrec { get; protected set; }

    /// <summary>
    /// Two records are equal by value when their component lists have the same length and the same
    /// numbers in the same order. Iref and Nfield are not compared, so records with different
    /// reference numbers but the same components count as equal.
    /// </summary>
    public bool CompareToByValue(RdNodBase compareTo)
    {
        var components = Icomp;
        var otherComponents = compareTo.Icomp;
        if (components.Length == otherComponents.Length)
        {
            for (var i = 0; i < Icomp.Length; i++)
            {
                if (components[i] != otherComponents[i])
                {
                    return false;
                }
            }

            return true;
        }
        else
            return false;
    }

    public override double[] GetLfData()
    {
        // The array is sized from Lenrec rather than from Nfield, so it always has three header
        // slots plus one slot per component; for example, Lenrec 3 gives a six-element array.
        var dataArray = new double[3 + Lenrec];
        dataArray[0] = Nfield;
        dataArray[1] = Iref;
        dataArray[2] = Lenrec;

        for (int i = 0; i < Lenrec; i++)
        {
            dataArray[3 + i] = Icomp[i];
        }

        return dataArray;
    }

    /// <summary>Returns the Sif double[] format of data.</summary>
    public override double[] GetSifDataArray()
    {
        throw new NotImplementedException("Rdnodbase.GetSifDataArray()");
    }

    /// <summary>Dataarray must be from a lf format if this method should succeed.</summary>
    ///<param name="dataArray">Must be in lf format.</param>
    public override void Initialize(double[] dataArray)
    {
        Nfield = (int)dataArray[0];
        Iref = (int)dataArray[1];
        Lenrec = (int)dataArray[2];

        // Lenrec decides how many values are read after the three header slots, so an input array
        // shorter than 3 + Lenrec throws IndexOutOfRangeException.
        Icomp = new int[Lenrec];
        for (int i = 0; i < Lenrec; i++)
        {
            Icomp[i] = (int)dataArray[3 + i];
        }
    }

    public void Initialize(List<float> dataArray)
    {
        Initialize(dataArray.Select(i => (double)i).ToArray());
    }

    public override void InitializeSif(double[] dataArray)
    {
        Initialize(dataArray);
    }

    public bool IsStandardComponents()
    {
        // Returns true only for the exact sequences 1,2,3 or 1,2,3,4,5,6 in that order; any other
        // length or ordering, such as 1,3,2, returns false.
        if (Lenrec == 3 || Lenrec == 6)
        {
            if (Lenrec == 3)
            {
                if (Icomp[0] == 1
                    && Icomp[1] == 2
                    && Icomp[2] == 3)
                {
                    return true;
                }

                return false;
            }
            else
            {
                if (Icomp[0] == 1
                    && Icomp[1] == 2
                    && Icomp[2] == 3
                    && Icomp[3] == 4
                    && Icomp[4] == 5
                    && Icomp[5] == 6)
                {
                    return true;
                }

                return false;
            }
        }

        return false;
    }
}
