using System;
using System.Diagnostics;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes;

/// <summary>
/// Box section geometry record. The LF form carries a leading field count and the SIF form does
/// not, so the same field sits one index higher in LF arrays.
/// </summary>
[DebuggerDisplay("Geono = {Geono}   Hz = {Hz}   Ty = {Ty}   Tb = {Tb}   Tt = {Tt}   By = {By}   Sfy = {Sfy}   Sfz = {Sfz}   Nloby = {Nloby}   Nlobz = {Nlobz}")]
[Serializable]
public class Gbox : SectionGeometry
{
    /// <summary>
    /// The record name is padded with spaces to eight characters, as for every card in these files.
    /// </summary>
    public Gbox() : base("GBOX    ")
    {
    }

    /// <summary>
    /// Derived section parameters are not available for this geometry. Reading this property always
    /// throws.
    /// </summary>
    public override Gbeamg SectionParameters => throw new NotImplementedException("Gbox.SectionParameters -- not implemented.");

    /// <summary>
    /// The height of the box
    /// </summary>
    public double Hz { get; private set; }

    /// <summary>
    /// Overall height at the left side
    /// </summary>
    public double Ty { get; private set; }

    /// <summary>
    /// Overall height at the right side
    /// </summary>
    public double Tb { get; private set; }

    /// <summary>
    /// Plate thickness at the top flange
    /// </summary>
    public double Tt { get; private set; }

    /// <summary>
    /// Width of the box
    /// </summary>
    public double By { get; private set; }

    /// <summary>
    /// Effective shear area in the local Y-direction
    /// </summary>
    public double Sfy { get; private set; }

    /// <summary>
    /// Effective shear area in the local Z-direction
    /// </summary>
    public double Sfz { get; private set; }

    /// <summary>
    ///  Number of intervals in calulation of warping stresses along local Y
    /// </summary>
    public int Nloby { get; private set; }

    /// <summary>
    ///  Number of intervals in calulation of warping stresses along local Z
    /// </summary>
    public int Nlobz { get; private set; }

    /// <summary>
    /// Setting the standard parameters for the Gbox.
    /// </summary>
    /// <param name="dataArray"></param>
    public override void Initialize(double[] dataArray)
    {
            // Index 0 of an LF array is the field count, so the data starts at index 1. Indices 1
            // to 8 are required, and a shorter array throws IndexOutOfRangeException.
            Geono = (int)dataArray[1];
            Hz = dataArray[2];
            Ty = dataArray[3];
            Tb = dataArray[4];
            Tt = dataArray[5];
            By = dataArray[6];
            Sfy = dataArray[7];
            Sfz = dataArray[8];
            // The warping interval counts are optional trailing fields and default to 0 when
            // absent. The cast to int truncates any fractional part.
            Nloby = dataArray.Length > 9 ? (int)dataArray[9] : 0;
            Nlobz = dataArray.Length > 10 ? (int)dataArray[10] : 0;
    }

    public override void InitializeSif(double[] dataArray)
    {
            // SIF arrays have no count field, so each value sits one index lower than in
            // Initialize. Indices 0 to 7 are required.
            Geono = (int)dataArray[0];
            Hz = dataArray[1];
            Ty = dataArray[2];
            Tb = dataArray[3];
            Tt = dataArray[4];
            By = dataArray[5];
            Sfy = dataArray[6];
            Sfz = dataArray[7];
            Nloby = dataArray.Length > 8 ? (int)dataArray[8] : 0;
            Nlobz = dataArray.Length > 9 ? (int)dataArray[9] : 0;
    }

    public override double[] GetLfData()
    {
        // The leading 11 is the field count including itself: one count plus ten values. It must
        // change if a field is added.
        return [11, Geono, Hz, Ty, Tb, Tt, By, Sfy, Sfz, Nloby, Nlobz];
    }

    public override double[] GetSifDataArray()
    {
        // This array is the LF array without its count, in the same field order as InitializeSif
        // reads it, so writing and reading back round-trips.
        return [Geono, Hz, Ty, Tb, Tt, By, Sfy, Sfz, Nloby, Nlobz];
    }
}

/// <summary>
/// Channel section geometry record. Unlike the box records, it carries an unused field and the
/// direction flag K before the optional warping counts.
/// </summary>
[DebuggerDisplay("Geono = {Geono}   Hz = {Hz}   Ty = {Ty}   By = {By}   Tz = {Tz}   Sfy = {Sfy}   Sfz = {Sfz}   K = {K}   Nloby = {Nloby}   Nlobz = {Nlobz}")]
[Serializable]
public class Gchan : SectionGeometry
{
    /// <summary>
    /// The record name is padded with spaces to eight characters.
    /// </summary>
    public Gchan() : base("GCHAN   ")
    {
    }

    public override Gbeamg SectionParameters => throw new NotImplementedException("Gchan.SectionParameters -- not implemented.");

    /// <summary>
    /// Height of the channel
    /// </summary>
    public double Hz { get; private set; }

    /// <summary>
    /// Overall plate thickness on the right side of the channel
    /// </summary>
    public double Ty { get; private set; }

    /// <summary>
    /// Overall plate thickness in the left side of the channel
    /// </summary>
    public double By { get; private set; }

    /// <summary>
    /// Thickness of the web plate
    /// </summary>
    public double Tz { get; private set; }

    /// <summary>
    /// Effective shear area in the y-direction
    /// </summary>
    public double Sfy { get; private set; }

    /// <summary>
    /// Effective shear area in the z-direction
    /// </summary>
    public double Sfz { get; private set; }

    /// <summary>
    /// Not used; leave blank or set 0d
    /// </summary>
    private double NotUsed { get; set; }

    /// <summary>
    /// Direction flag;
    /// K = 0: By is measured at the junction of the web plate and the right flange plate
    /// K = 1: By is measured at the junction of the web plate and the left flange plate
    /// </summary>
    public int K { get; private set; }

    /// <summary>
    /// Number of intervals in calculation of warping along the y-axis
    /// </summary>
    public int Nloby { get; private set; }

    /// <summary>
    /// Number of intervals in calculation of warping along the z-axis
    /// </summary>
    public int Nlobz { get; private set; }

    /// <summary>
    /// Setting the standard parameters for the Gchan.
    /// </summary>
    /// <param name="dataArray"></param>
    public override void Initialize(double[] dataArray)
    {
        // Indices 1 to 9 are required, including the unused field and K. Only Nloby and Nlobz may
        // be omitted, and they default to 0.
        Geono = (int)dataArray[1];
        Hz = dataArray[2];
        Ty = dataArray[3];
        By = dataArray[4];
        Tz = dataArray[5];
        Sfy = dataArray[6];
        Sfz = dataArray[7];
        // The unused field is still read and written back so that later fields keep their
        // positions.
        NotUsed = dataArray[8];
        // K is truncated to int. The summary defines only the values 0 and 1, and nothing here
        // checks the range.
        K = (int)dataArray[9];
        Nloby = dataArray.Length > 10 ? (int)dataArray[10] : 0;
        Nlobz = dataArray.Length > 11 ? (int)dataArray[11] : 0;
    }

    public override void InitializeSif(double[] dataArray)
    {
        // Same layout as Initialize, shifted down one index because SIF arrays have no count
        // field.
        Geono = (int)dataArray[0];
        Hz = dataArray[1];
        Ty = dataArray[2];
        By = dataArray[3];
        Tz = dataArray[4];
        Sfy = dataArray[5];
        Sfz = dataArray[6];
        NotUsed = dataArray[7];
        K = (int)dataArray[8];
        Nloby = dataArray.Length > 9 ? (int)dataArray[9] : 0;
        Nlobz = dataArray.Length > 10 ? (int)dataArray[10] : 0;
    }

    public override double[] GetLfData()
    {
        // The leading 12 counts itself plus eleven values.
        return [12, Geono, Hz, Ty, By, Tz, Sfy, Sfz, NotUsed, K, Nloby, Nlobz];
    }

    public override double[] GetSifDataArray()
    {
        return [Geono, Hz, Ty, By, Tz, Sfy, Sfz, NotUsed, K, Nloby, Nlobz];
    }
}

/// <summary>
/// Channel section with a rounding radius R between the web and the flanges. R follows K and is a
/// required field.
/// </summary>
[DebuggerDisplay("Geono = {Geono}   Hz = {Hz}   Ty = {Ty}   By = {By}   Tz = {Tz}   Sfy = {Sfy}   Sfz = {Sfz}   K = {K}   R = {R}   Nloby = {Nloby}   Nlobz = {Nlobz}")]
[Serializable]
public class Gchanr : SectionGeometry
{
    /// <summary>
    /// The record name is padded with spaces to eight characters.
    /// </summary>
    public Gchanr() : base("GCHANR  ")
    {
    }

    public override Gbeamg SectionParameters => throw new NotImplementedException("Gchanr.SectionParameters -- not implemented.");

    /// <summary>
    /// Height of the channel
    /// </summary>
    public double Hz { get; private set; }

    /// <summary>
    /// Overall plate thickness on the right side of the channel
    /// </summary>
    public double Ty { get; private set; }

    /// <summary>
    /// Overall plate thickness in the left side of the channel
    /// </summary>
    public double By { get; private set; }

    /// <summary>
    /// Thickness of the web plate
    /// </summary>
    public double Tz { get; private set; }

    /// <summary>
    /// Effective shear area in the y-direction
    /// </summary>
    public double Sfy { get; private set; }

    /// <summary>
    /// Effective shear area in the z-direction
    /// </summary>
    public double Sfz { get; private set; }

    /// <summary>
    /// Not used; leave blank or set 0d
    /// </summary>
    private double NotUsed { get; set; }

    /// <summary>
    /// Direction flag;
    /// K = 0: By is measured at the junction of the web plate and the right flange plate
    /// K = 1: By is measured at the junction of the web plate and the left flange plate
    /// </summary>
    public int K { get; private set; }

    /// <summary>
    /// The roundning radius of between the web and the flanges
    /// </summary>
    public double R { get; private set; }

    /// <summary>
    /// Number of intervals in calculation of warping along the y-axis
    /// </summary>
    public int Nloby { get; private set; }

    /// <summary>
    /// Number of intervals in calculation of warping along the z-axis
    /// </summary>
    public int Nlobz { get; private set; }

    /// <summary>
    /// Setting the standard parameters for the Ghanr.
    /// </summary>
    /// <param name="dataArray"></param>
    public override void Initialize(double[] dataArray)
    {
        // Indices 1 to 10 are required, up to and including R. The warping counts after it are
        // optional and default to 0.
        Geono = (int)dataArray[1];
        Hz = dataArray[2];
        Ty = dataArray[3];
        By = dataArray[4];
        Tz = dataArray[5];
        Sfy = dataArray[6];
        Sfz = dataArray[7];
        NotUsed = dataArray[8];
        K = (int)dataArray[9];
        R = dataArray[10];
        Nloby = dataArray.Length > 11 ? (int)dataArray[11] : 0;
        Nlobz = dataArray.Length > 12 ? (int)dataArray[12] : 0;
    }

    public override void InitializeSif(double[] dataArray)
    {
        // Same layout as Initialize, shifted down one index because SIF arrays have no count
        // field.
        Geono = (int)dataArray[0];
        Hz = dataArray[1];
        Ty = dataArray[2];
        By = dataArray[3];
        Tz = dataArray[4];
        Sfy = dataArray[5];
        Sfz = dataArray[6];
        NotUsed = dataArray[7];
        K = (int)dataArray[8];
        R = dataArray[9];
        Nloby = dataArray.Length > 10 ? (int)dataArray[10] : 0;
        Nlobz = dataArray.Length > 11 ? (int)dataArray[11] : 0;
    }

    public override double[] GetLfData()
    {
        // The leading 13 counts itself plus twelve values.
        return [13, Geono, Hz, Ty, By, Tz, Sfy, Sfz, NotUsed, K, R, Nloby, Nlobz];
    }

    public override double[] GetSifDataArray()
    {
        return [Geono, Hz, Ty, By, Tz, Sfy, Sfz, NotUsed, K, R, Nloby, Nlobz];
    }
}

/// <summary>
/// Double box section record. Its field order differs from Gbox: By comes before Tt and Tb, so the
/// two records cannot share index maps.
/// </summary>
[DebuggerDisplay("Geono = {Geono}   Hz = {Hz}   Ty = {Ty}   By = {By}   Tt = {Tt}   Tb = {Tb}   Sfy = {Sfy}   Sfz = {Sfz}   Nloby = {Nloby}   Nlobz = {Nlobz}")]
[Serializable]
public class Gdobo : SectionGeometry
{
    /// <summary>
    /// The record name is padded with spaces to eight characters.
    /// </summary>
    public Gdobo() : base("GDOBO   ")
    {
    }

    public override Gbeamg SectionParameters => throw new NotImplementedException("Gdobo.SectionParameters -- not implemented.");

    /// <summary>
    /// The height of the box
    /// </summary>
    public double Hz { get; private set; }

    /// <summary>
    /// Overall height
    /// </summary>
    public double Ty { get; private set; }

    /// <summary>
    /// Channel width at top flange
    /// </summary>
    public double By { get; private set; }

    /// <summary>
    /// Channel width at bottom flange
    /// </summary>
    public double Tt { get; private set; }

    /// <summary>
    /// Web plate thickness at top flange
    /// </summary>
    public double Tb { get; private set; }

    /// <summary>
    /// Effective shear area in the local Y-direction
    /// </summary>
    public double Sfy { get; private set; }

    /// <summary>
    /// Effective shear area in the local Z-direction
    /// </summary>
    public double Sfz { get; private set; }

    /// <summary>
    ///  Number of intervals in calulation of warping stresses along local Y
    /// </summary>
    public int Nloby { get; private set; }

    /// <summary>
    ///  Number of intervals in calulation of warping stresses along local Z
    /// </summary>
    public int Nlobz { get; private set; }

    /// <summary>
    /// Setting the standard parameters for the Gdobo.
    /// </summary>
    /// <param name="dataArray"></param>
    public override void Initialize(double[] dataArray)
    {
        // Indices 1 to 8 are required. The warping counts are optional and default to 0.
        Geono = (int)dataArray[1];
        Hz = dataArray[2];
        Ty = dataArray[3];
        By = dataArray[4];
        Tt = dataArray[5];
        Tb = dataArray[6];
        Sfy = dataArray[7];
        Sfz = dataArray[8];
        Nloby = dataArray.Length > 9 ? (int)dataArray[9] : 0;
        Nlobz = dataArray.Length > 10 ? (int)dataArray[10] : 0;
    }

    public override void InitializeSif(double[] dataArray)
    {
        // Same layout as Initialize, shifted down one index because SIF arrays have no count
        // field.
        Geono = (int)dataArray[0];
        Hz = dataArray[1];
        Ty = dataArray[2];
        By = dataArray[3];
        Tt = dataArray[4];
        Tb = dataArray[5];
        Sfy = dataArray[6];
        Sfz = dataArray[7];
        Nloby = dataArray.Length > 8 ? (int)dataArray[8] : 0;
        Nlobz = dataArray.Length > 9 ? (int)dataArray[9] : 0;
    }

    public override double[] GetLfData()
    {
        // The leading 11 counts itself plus ten values.
        return [11, Geono, Hz, Ty, By, Tt, Tb, Sfy, Sfz, Nloby, Nlobz];
    }

    public override double[] GetSifDataArray()
    {
        return [Geono, Hz, Ty, By, Tt, Tb, Sfy, Sfz, Nloby, Nlobz];
    }
}
