using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GALDALOR.Sesam.Commons.IO;

public class SifWriter : StreamWriter
{
    public SifWriter(Stream stream)
        : base(stream)
    {
    }

    public void WriteCard(SifCard card)
    {
        if (card is SifTextCard textCard)
        {
            WriteTextCard(textCard.Ident, textCard.Text, textCard.Data);
        }
        else
        {
            WriteCard(card.Ident, card.Data);
        }
    }

    public void WriteCard(string id, IEnumerable<double> values)
    {
        WriteCard(id, values.ToArray());
    }

    public void WriteCard(string id, params double[] values)
    {
        var isIEND = id == "IEND";
        // Four values per line, rounded up, e.g. 9 values give 3 lines with the last padded by
        // zeros. An empty array still writes one line of zeros.
        var num = (values.Length - 1) / 4 + 1;

        for (var j = 0; j < num; j++)
        {
            Write(id.PadRight(8));

            // Only the first line carries the identifier; continuation lines start with eight
            // spaces.
            if (j == 0)
                id = string.Empty;

            for (var i = 0; i < 4; i++)
            {
                var index = j * 4 + i;
                var num1 = 0.0;
                if (index < values.Length)
                    num1 = values[index];

                var str = string
                    .Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", num1)
                    .Replace("-0.00000000E+00", "0.00000000E+00");
                Write(str.PadLeft(16));
            }

            // The final IEND line gets no line break.
            if (isIEND && j == num - 1)
                break;

            WriteLine();
        }
    }

    public void WriteTextCard(string id, string text, params double[] values)
    {
        // Text is split on both CRLF and LF, and each line is written indented by eight spaces so
        // a reader treats it as a continuation.
        var arr = text.Replace("\r\n", "\n").Split('\n');

        WriteCard(id, values);

        foreach (var str in arr)
        {
            WriteLine("        " + str);
        }
    }
}
