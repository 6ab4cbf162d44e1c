using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using OBBEBEX.One.Geometry;
using QuantityTypes;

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
        var lineCount = (values.Length - 1) / 4 + 1;

        for (var j = 0; j < lineCount; j++)
        {
            Write(id.PadRight(8));

            // Only the first line carries the identifier; continuation lines start with eight
            // spaces.
            if (j == 0)
                id = string.Empty;

            for (var i = 0; i < 4; i++)
            {
                var index = j * 4 + i;
                var value = 0.0;
                if (index < values.Length)
                    value = values[index];

                var str = string
                    .Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", value)
                    .Replace("-0.00000000E+00", "0.00000000E+00");
                Write(str.PadLeft(16));
            }

            // The final IEND line gets no line break.
            if (isIEND && j == lineCount - 1)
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
    /// <summary>A comment: a TEXT card holding the text.</summary>
    public void AppendComment(string text) => WriteTextCard("TEXT", text);

    /// <summary>The comment that heads a group of cards: its kind and count.</summary>
    public void AppendGroupComment(SifElementType type, int count) => AppendComment($"{count} {type}");

    /// <summary>The units of the values that follow: a UNITS card of their factors to SI (length, force, temperature, time, mass, angle).</summary>
    public void AppendUnitCard(Unit length, Unit force, Unit temperature, Unit time, Unit mass, Unit angle) =>
        WriteCard("UNITS", length.Factor, force.Factor, temperature.Factor, time.Factor, mass.Factor, angle.Factor);

    /// <summary>A node (GNODE: NODEX, NODENO, NDOF, ODOF) and its coordinates (GCOORD: NODENO, X, Y, Z).</summary>
    public void AppendPoint3DCard(Point3D position, int nodeNumber)
    {
        WriteCard("GNODE", nodeNumber, nodeNumber, 6, 123456);
        WriteCard("GCOORD", nodeNumber, position.X, position.Y, position.Z);
    }

    /// <summary>The empty card that closes a group.</summary>
    public void AppendNullCard() => WriteLine();

    /// <summary>A shell thickness (GELTH: GEONO, TH).</summary>
    public void AppendThicknessCard(double thickness, int geometryNumber) => WriteCard("GELTH", geometryNumber, thickness);

    /// <summary>One property of a material (MPROP: MATNO, property number, value, unit code).</summary>
    public void AppendMaterialPropertyCard(int materialNumber, int property, double value, int unit) =>
        WriteCard("MPROP", materialNumber, property, value, unit);

    /// <summary>A load case (BNLOAD: LLC, LOTYP, COMPLX) with no loads of its own.</summary>
    public void AppendLoadCaseCard(int loadCase, bool complex) => WriteCard("BNLOAD", loadCase, 0, complex ? 1 : 0);

    /// <summary>Heads the data assigned to an element or node in a load case (a TASSIGN card; the data follows as text).</summary>
    public void AppendAssignCard(SifElementType type, int number, short loadCase) => WriteCard("TASSIGN", (int)type, number, loadCase);

    /// <summary>A list that follows an assign card, as its text line.</summary>
    public void AppendSeList(string list) => WriteLine("        " + list);
}
