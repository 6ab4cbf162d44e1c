/*
 * Represents one SIF card: its identifier, its numeric field values and the line number where it
 * began. Data stays null until SetData or the data constructor sets it, and Write passes the card
 * to a SifWriter.
 */
namespace GALDALOR.Sesam.Commons.IO;

public class SifCard
{
    public SifCard(string id)
    {
        Ident = id;
    }

    public SifCard(string id, params double[] data)
    {
        Ident = id;
        Data = data;
    }

    public double NField => this[0];
    public double[] Data { get; private set; }
    public string Ident { get; set; }
    public int LineNumber { get; set; }
    public int Length => Data.Length;

    public double this[int i]
    {
        get => Data[i];
        set => Data[i] = value;
    }

    public void SetData(double[] data)
    {
        Data = data;
    }

    public override string ToString()
    {
        return Ident;
    }

    public virtual void Write(SifWriter writer)
    {
        writer.WriteCard(Ident, Data);
    }
}
