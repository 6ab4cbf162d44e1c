/*
 * Holds one GBARM bar section record and converts it between two flat double-array layouts. In the
 * LF layout, index 0 carries the array length 9 and the fields start at index 1; the SIF layout
 * starts directly with Geono. Both initializers cast integer fields by truncation and set the
 * trailing Nloby and Nlobz to 0 when the array is too short.
 */
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes;

[Serializable]
[DebuggerDisplay(
    "Geono = {Geono} " +
    "  Hz = {Hz} " +
    "  Bt = {Bt} " +
    "  Bb = {Bb} " +
    "  Sfy = {Sfy} " +
    "  Sfz = {Sfz} " +
    "  Nloby = {Nloby} " +
    "  Nlobz = {Nlobz} " +
    "")]
public class Gbarm : SectionGeometry
{    
    /// <summary>
    /// The record name is padded with spaces to eight characters, as is the GBEAMG name.
    /// </summary>
    public Gbarm() : base("GBARM   ")
    {
    }

    public override Gbeamg SectionParameters => throw new NotImplementedException($"{nameof(Gbarm)}.{nameof(SectionParameters)} -- not implemented.");
    public double Hz { get; private set; }   
    public double Bt { get; private set; }   
    public double Bb { get; private set; }   
    public double Sfy { get; private set; }   
    public double Sfz { get; private set; }   
    public int Nloby { get; private set; }    
    public int Nlobz { get; private set; }


    public override void Initialize(double[] dataArray)
    {
        Geono = (int)dataArray[1];
        Hz = dataArray[2];
        Bt = dataArray[3];
        Bb = dataArray[4];
        Sfy = dataArray[5];
        Sfz = dataArray[6];
        // An LF array of length 7 ends at Sfz, so both lobe counts become 0.
        Nloby = dataArray.Length > 7 ? (int)dataArray[7] : 0;
        Nlobz = dataArray.Length > 8 ? (int)dataArray[8] : 0;
    }

    public override void InitializeSif(double[] dataArray)
    {
        Geono = (int)dataArray[0];
        Hz = dataArray[1];
        Bt = dataArray[2];
        Bb = dataArray[3];
        Sfy = dataArray[4];
        Sfz = dataArray[5];
        Nloby = dataArray.Length > 6 ? (int)dataArray[6] : 0;
        Nlobz = dataArray.Length > 7 ? (int)dataArray[7] : 0;
    }

    public override double[] GetLfData() => [9, Geono, Hz, Bt, Bb, Sfy, Sfz, Nloby, Nlobz];
    public override double[]? GetSifDataArray() => [Geono, Hz, Bt, Bb, Sfy, Sfz, Nloby, Nlobz];
}
