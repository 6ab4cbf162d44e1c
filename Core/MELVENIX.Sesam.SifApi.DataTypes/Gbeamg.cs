/*
 * Holds one GBEAMG general beam section record, keeping its 18 section values in a
 * SectionGeneralProperties object and exposing them, together with Geono, through read-only
 * forwarding properties. Initialize reads the LF layout, where index 0 holds the count 20 and the
 * fields start at index 1. InitializeSif reads the SIF layout, which starts at index 0 with Geono.
 * GetLfData and GetSifDataArray write the same two layouts back, and Compare checks two records
 * field by field and then through both array forms.
 */
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes;

[Serializable]
[DebuggerDisplay(
    "Geono = {Geono}" +
    "   Comp = {Comp}" +
    "   Area = {Area}" +
    "   Ix = {Ix}" +
    "   Iy = {Iy}" +
    "   Iz = {Iz}" +
    "   Iyz = {Iyz}" +
    "   Wxmin = {Wxmin}" +
    "   Wymin = {Wymin}" +
    "   Wzmin = {Wzmin}" +
    "   Shary = {Shary}" +
    "   Sharz = {Sharz}" +
    "   Shceny = {Shceny}" +
    "   Shcenz = {Shcenz}" +
    "   Sy = {Sy}" +
    "   Sz = {Sz}" +
    "   Wpy = {Wpy}" +
    "   Wpz = {Wpz}" +
    "   Fabr = {Fabr}")]
public class Gbeamg : SectionGeometry
{
    /// <summary>
    /// Counts Geono plus the 18 values of SectionGeneralProperties, one more than
    /// SectionGeneralProperties.NumberOfProperties. It is also the SIF array length and the LF
    /// index of Fabr.
    /// </summary>
    private const int NumberOfProperties = 19;
    /// <summary>
    /// Public and mutable, so values set through it bypass Initialize; the forwarding properties
    /// below read it on every access.
    /// </summary>
    public SectionGeneralProperties SecGenProp;
    public Gbeamg() : base("GBEAMG  ")
    {
        SecGenProp = new();
    }
    /// <summary>
    /// Returns a new default-valued instance on each access rather than this record.
    /// </summary>
    public override Gbeamg SectionParameters => new();
    public int Comp => SecGenProp.Comp;
    public double Area => SecGenProp.Area;
    public double Ix => SecGenProp.Ix;
    public double Iy => SecGenProp.Iy;
    public double Iz => SecGenProp.Iz;
    public double Iyz => SecGenProp.Iyz;
    public double Wxmin => SecGenProp.Wxmin;
    public double Wymin => SecGenProp.Wymin;
    public double Wzmin => SecGenProp.Wzmin;
    public double Shary => SecGenProp.Shary;
    public double Sharz => SecGenProp.Sharz;
    public double Shceny => SecGenProp.Shceny;
    public double Shcenz => SecGenProp.Shcenz;
    public double Sy => SecGenProp.Sy;
    public double Sz => SecGenProp.Sz;
    public double Wpy => SecGenProp.Wpy;
    public double Wpz => SecGenProp.Wpz;  
    public int Fabr => SecGenProp.Fabr;

    /// <summary>
    /// Every field falls back to 0 when the array is too short, so a truncated or empty array gives
    /// a partly or fully zeroed record instead of an index error. Doubles stored for integer fields
    /// are truncated by the cast.
    /// </summary>
    public override void Initialize(double[] dataArray)
    {
        Geono = dataArray.Length > 1 ? (int)dataArray[1] : 0;        // 1
        int i = 1;
        SecGenProp.Comp = dataArray.Length > 2 ? (int)(dataArray[2]) : 0; i++;
        SecGenProp.Area = dataArray.Length > 3 ? dataArray[3] : 0; i++;
        SecGenProp.Ix = dataArray.Length > 4 ? dataArray[4] : 0; i++;
        SecGenProp.Iy = dataArray.Length > 5 ? dataArray[5] : 0; i++;
        SecGenProp.Iz = dataArray.Length > 6 ? dataArray[6] : 0; i++;
        SecGenProp.Iyz = dataArray.Length > 7 ? dataArray[7] : 0; i++;
        SecGenProp.Wxmin = dataArray.Length > 8 ? dataArray[8] : 0; i++;
        SecGenProp.Wymin = dataArray.Length > 9 ? dataArray[9] : 0; i++;
        SecGenProp.Wzmin = dataArray.Length > 10 ? dataArray[10] : 0; i++;
        SecGenProp.Shary = dataArray.Length > 11 ? dataArray[11] : 0; i++;
        SecGenProp.Sharz = dataArray.Length > 12 ? dataArray[12] : 0; i++;
        SecGenProp.Shceny = dataArray.Length > 13 ? dataArray[13] : 0; i++;
        SecGenProp.Shcenz = dataArray.Length > 14 ? dataArray[14] : 0; i++;
        SecGenProp.Sy = dataArray.Length > 15 ? dataArray[15] : 0; i++;
        SecGenProp.Sz = dataArray.Length > 16 ? dataArray[16] : 0; i++;
        SecGenProp.Wpy = dataArray.Length > 17 ? dataArray[17] : 0; i++;
        SecGenProp.Wpz = dataArray.Length > 18 ? dataArray[18] : 0; i++;
        // Fabr sits at LF index 19, the last of the 20 entries that GetLfData writes.
        SecGenProp.Fabr = dataArray.Length > NumberOfProperties ? (int)dataArray[NumberOfProperties] : 0;
        // i starts at 1 and is raised once per field from Comp to Wpz, 17 times in all, ending at
        // 18, which is NumberOfProperties - 1; Fabr is not counted.
        if (i != (NumberOfProperties - 1))
            throw new ApplicationException($"{nameof(Gbeamg)}.{nameof(Initialize)} - Property/ies missing");
    }

    /// <summary>
    /// Applies the same fallbacks as Initialize, with every index shifted down by one because the
    /// SIF array has no leading count.
    /// </summary>
    public override void InitializeSif(double[] dataArray)
    {
        Geono = dataArray.Length > 0 ? (int)dataArray[0] : 0;        // 1
        int i = 1;
        SecGenProp.Comp = dataArray.Length > 1 ? (int)(dataArray[1]) : 0; i++;
        SecGenProp.Area = dataArray.Length > 2 ? dataArray[2] : 0; i++;
        SecGenProp.Ix = dataArray.Length > 3 ? dataArray[3] : 0; i++;
        SecGenProp.Iy = dataArray.Length > 4 ? dataArray[4] : 0; i++;
        SecGenProp.Iz = dataArray.Length > 5 ? dataArray[5] : 0; i++;
        SecGenProp.Iyz = dataArray.Length > 6 ? dataArray[6] : 0; i++;
        SecGenProp.Wxmin = dataArray.Length > 7 ? dataArray[7] : 0; i++;
        SecGenProp.Wymin = dataArray.Length > 8 ? dataArray[8] : 0; i++;
        SecGenProp.Wzmin = dataArray.Length > 9 ? dataArray[9] : 0; i++;
        SecGenProp.Shary = dataArray.Length > 10 ? dataArray[10] : 0; i++;
        SecGenProp.Sharz = dataArray.Length > 11 ? dataArray[11] : 0; i++;
        SecGenProp.Shceny = dataArray.Length > 12 ? dataArray[12] : 0; i++;
        SecGenProp.Shcenz = dataArray.Length > 13 ? dataArray[13] : 0; i++;
        SecGenProp.Sy = dataArray.Length > 14 ? dataArray[14] : 0; i++;
        SecGenProp.Sz = dataArray.Length > 15 ? dataArray[15] : 0; i++;
        SecGenProp.Wpy = dataArray.Length > 16 ? dataArray[16] : 0; i++;
        SecGenProp.Wpz = dataArray.Length > 17 ? dataArray[17] : 0; i++;
        SecGenProp.Fabr = dataArray.Length > 18 ? (int)dataArray[18] : 0;
        if (i != (NumberOfProperties - 1))
            throw new ApplicationException($"{nameof(Gbeamg)}.{nameof(Initialize)} - Property/ies missing");
    }

    /// <summary>
    /// The leading 20 is the length of this array, matching the one-entry offset that Initialize
    /// expects.
    /// </summary>
    public override double[] GetLfData() => [
        20, 
        Geono, 
        Comp, 
        Area, 
        Ix, 
        Iy, 
        Iz, 
        Iyz, 
        Wxmin, 
        Wymin, 
        Wzmin, 
        Shary, 
        Sharz, 
        Shceny, 
        Shcenz, 
        Sy, 
        Sz, 
        Wpy, 
        Wpz, 
        Fabr
    ];

    public override double[]? GetSifDataArray() => [
        Geono,
        Comp,
        Area,
        Ix,
        Iy,
        Iz,
        Iyz,
        Wxmin,
        Wymin,
        Wzmin,
        Shary,
        Sharz,
        Shceny,
        Shcenz,
        Sy,
        Sz,
        Wpy,
        Wpz,
        Fabr
    ];

    /// <summary>
    /// Returns false when either argument is null. It counts mismatches in j across three passes
    /// (the fields, the LF arrays and the SIF arrays) and reports equality only when j stays 0.
    /// Integer fields are compared exactly. Doubles use an absolute tolerance of 1.0e-15 with no
    /// scaling by magnitude, so Area values of 1000.0 and 1000.0000000001 differ by about 1e-10 and
    /// count as a mismatch.
    /// </summary>
    public static bool Compare(Gbeamg thisOne, Gbeamg? other)
    {
        if (thisOne == null || other == null)
            return false;
        int j = 0;
        int i = 1;
        if (thisOne.Geono != other.Geono)
            j++;
        i++;
        if (thisOne.Comp != other.Comp)
            j++;
        i++;
        if (Math.Abs(thisOne.Area - other.Area) > 1.0e-15)
            j++;
        i++;
        if (Math.Abs(thisOne.Ix - other.Ix) > 1.0e-15)
            j++;
        i++;
        if (Math.Abs(thisOne.Iy - other.Iy) > 1.0e-15)
            j++;
        i++;
        if (Math.Abs(thisOne.Iz - other.Iz) > 1.0e-15)
            j++;
        i++;
        if (Math.Abs(thisOne.Iyz - other.Iyz) > 1.0e-15)
            j++;
        i++;
        if (Math.Abs(thisOne.Wxmin - other.Wxmin) > 1.0e-15)
            j++;
        i++;
        if (Math.Abs(thisOne.Wymin - other.Wymin) > 1.0e-15)
            j++;
        i++;
        if (Math.Abs(thisOne.Wzmin - other.Wzmin) > 1.0e-15)
            j++;
        i++;
        if (Math.Abs(thisOne.Shary - other.Shary) > 1.0e-15)
            j++;
        i++;
        if (Math.Abs(thisOne.Sharz - other.Sharz) > 1.0e-15)
            j++;
        i++;
        if (Math.Abs(thisOne.Shceny - other.Shceny) > 1.0e-15)
            j++;
        i++;
        if (Math.Abs(thisOne.Shcenz - other.Shcenz) > 1.0e-15)
            j++;
        i++;
        if (Math.Abs(thisOne.Sy - other.Sy) > 1.0e-15)
            j++;
        i++;
        if (Math.Abs(thisOne.Sz - other.Sz) > 1.0e-15)
            j++;
        i++;
        if (Math.Abs(thisOne.Wpy - other.Wpy) > 1.0e-15)
            j++;
        i++;
        if (Math.Abs(thisOne.Wpz - other.Wpz) > 1.0e-15)
            j++;
        i++;
        if (thisOne.Fabr != other.Fabr)
            j++;
        // i ends at 19 here, one step per compared field, so this adds to j only if the field
        // steps above stop matching NumberOfProperties.
        if (i != NumberOfProperties)
            j++;

        double[] thisOneDataArray = thisOne.GetLfData();
        double[] otherDataArray = other.GetLfData();
        // Covers all 20 LF entries, including the leading count, which is 20 on both sides.
        for (int k = 0; k < 20; k++)
            if (Math.Abs(thisOneDataArray[k] - otherDataArray[k]) > 1.0e-15)
                j++;

        double[]? thisOneDataArraySif = thisOne.GetSifDataArray();
        double[]? otherDataArraySif = other.GetSifDataArray();
        // Covers the 19 SIF entries. GetSifDataArray in this class always builds a 19-entry array,
        // hence the null-forgiving operators.
        for (int k = 0; k < NumberOfProperties; k++)
            if (Math.Abs(thisOneDataArraySif![k] - otherDataArraySif![k]) > 1.0e-15)
                j++;
        return j == 0;
    }
}
