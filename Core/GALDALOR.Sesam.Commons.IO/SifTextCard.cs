/*
 * A card that also carries free text, which Write sends together with the numeric data.
 */
namespace GALDALOR.Sesam.Commons.IO;

public class SifTextCard : SifCard
{
    public SifTextCard(string id)
        : base(id)
    {
    }

    public string Text { get; set; }

    public override void Write(SifWriter writer)
    {
        writer.WriteTextCard(Ident, Text, Data);
    }
}
