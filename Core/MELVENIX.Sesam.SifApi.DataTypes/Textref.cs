using System;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Base of the text cards that give a name, and optionally a text, to a referenced item
    /// (TDSETNAM, TDLOAD, TDRESREF, ...). Fields: NFIELD, the reference number, CODNAM and CODTXT,
    /// each code being 100 * number of text lines + number of characters; the name lines come
    /// first among the text lines, then the text lines.
    /// </summary>
    [Serializable]
    public class Textref : Card
    {
        private const int LinesFactor = 100;

        private int _nameLines = 1;

        public Textref(int textRefId, string gsname, string gstext, string name) : base(name)
        {
            Nfield = 4;
            TextRefId = textRefId;
            Gsname = gsname;
            Gstext = gstext;
        }

        /// <summary>Number of the item the text belongs to.</summary>
        public int TextRefId { get; protected set; }

        public string Gsname { get; protected set; }

        public string Gstext { get; protected set; }

        public int Codnam => Code(Gsname);

        public int Codtxt => Code(Gstext);

        /// <summary>Reads the fields (field count first) and the text lines of the card.</summary>
        public void Initialize(double[] data, List<string> text)
        {
            Initialize(data);
            SetTextData(text ?? []);
        }

        public override void Initialize(double[] dataArray)
        {
            Nfield = (int)dataArray[0];
            TextRefId = (int)dataArray[1];
            _nameLines = (int)dataArray[2] / LinesFactor;
        }

        public override void InitializeSif(double[] dataArray) => Initialize(Core.CoreDefinitions.ResizeAndShiftRight(dataArray));

        public override void SetTextData(List<string> text)
        {
            int nameLines = Math.Min(_nameLines, text.Count);
            Gsname = string.Join(Environment.NewLine, text.Take(nameLines).Select(t => t.TrimEnd()));
            Gstext = string.Join(Environment.NewLine, text.Skip(nameLines).Select(t => t.TrimEnd()));
        }

        public override double[] GetLfData() => [Nfield, TextRefId, Codnam, Codtxt];

        public override double[] GetSifDataArray() => [TextRefId, Codnam, Codtxt];

        /// <summary>The text lines of the card: the name lines, then the text lines.</summary>
        public List<string> GetTextData() => [.. Lines(Gsname), .. Lines(Gstext)];

        private static string[] Lines(string text) =>
            string.IsNullOrEmpty(text) ? [] : text.Split(Environment.NewLine);

        private static int Code(string text)
        {
            string[] lines = Lines(text);
            return lines.Length == 0 ? 0 : lines.Length * LinesFactor + lines.Max(l => l.Length);
        }
    }
}
