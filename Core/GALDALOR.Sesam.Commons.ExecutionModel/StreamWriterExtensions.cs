/*
 * Writes Sif cards as fixed-width text. Each card overload ends in the numeric writer, which puts
 * an eight-column name and then values four to a line; text cards add their text lines after the
 * numbers.
 */
using System.Collections.Generic;
using System.IO;
using GALDALOR.Sesam.Commons.IO;

namespace GALDALOR.Sesam.Commons.ExecutionModel;

    public static class StreamWriterExtensions
    {
        public static void WriteCard(this StreamWriter writer, SifCard card)
    {
        // Text cards keep their text lines; any other card writes only its numbers.
        if (card is SifTextCard textCard)
            writer.WriteTextCard(textCard.Ident, textCard.Text, textCard.Data);
        else
            writer.WriteCard(card.Ident, card.Data);
    }

    public static void WriteCard(this StreamWriter writer, string id, IEnumerable<double> values)
    {
        writer.WriteCard(id, values.ToArray());
    }

    public static void WriteCard(this StreamWriter writer, string id, params double[] values)
    {
        // The card layout of the interface files: the name in eight columns, four values of 16
        // columns a line, continuation lines indented by eight spaces, the last line padded by zeros.
        var lines = (values.Length - 1) / 4 + 1;
        // Five values give (5-1)/4+1 = 2 lines. An empty array gives one line of four zeros, since
        // -1/4 truncates to 0.
        for (var line = 0; line < lines; line++)
        {
            writer.Write((line == 0 ? id : string.Empty).PadRight(8));
            for (var i = line * 4; i < line * 4 + 4; i++)
            {
                var value = i < values.Length ? values[i] : 0.0;
                // Negative zero prints as plain zero, so -0.0 and 0.0 give the same text.
                writer.Write(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.00000000E+00}", value)
                    .Replace("-0.00000000E+00", "0.00000000E+00").PadLeft(16));
            }
            writer.WriteLine();
        }
    }

    public static void WriteTextCard(this StreamWriter writer, string id, string text, params double[] values)
    {
        writer.WriteCard(id, values);
        // Windows line ends are folded first, so no stray carriage return ends up in an indented
        // line.
        foreach (var line in text.Replace("\r\n", "\n").Split('\n'))
            writer.WriteLine("        " + line);
    }
  }
