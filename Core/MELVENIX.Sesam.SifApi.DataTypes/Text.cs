/*
 * Builds a TEXT card from a collection of strings and writes its four header values out in two
 * numeric layouts. The SIF layout holds type, subtype, record count and bytes per record, and the
 * other layout puts the field count 5 in front of them. The constructor fills the header through
 * one of the two Initialize methods, then stores each string padded or cut to 64 characters.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// The TEXT card: a header holding type, subtype, number of text records
    /// and bytes per record, followed by the text records themselves.
    /// </summary>
    [System.Serializable]
    public class Text : Card
    {
        // The list of strings for the text card data
        public List<string> ListOfStrings { get; } = new List<string>();
        public Text(IReadOnlyCollection<string> textData, bool isSifFormattedData = true)
            : base("TEXT    ")
        {
            // For N strings the header is type 2, subtype 0, N records and 72 bytes each, so three
            // strings give {2, 0, 3, 72}.
            var raw = new double[] { 2, 0, textData.Count, 72 };
            if (isSifFormattedData)
                InitializeSif(raw);
            else
                Initialize(new double[] { 5, 2, 0, textData.Count, 72 });

            foreach (var entry in textData)
            {
                // Each entry is padded or truncated to 64 characters
                ListOfStrings.Add(entry.PadRight(64).Substring(0, 64));
            }
        }

        public int Nrecs { get; protected set; }

        public int Nbyte { get; protected set; }

        private int Subtype { get; set; }

        private int Type { get; set; }

        public override double[] GetLfData()
        {
            // Nfield is 5 after either Initialize call, so the array holds the field count
            // followed by the four header values.
            var returnArray = new double[Nfield];
            returnArray[0] = Nfield;
            returnArray[1] = Type;
            returnArray[2] = Subtype;
            returnArray[3] = Nrecs;
            returnArray[4] = Nbyte;
            return returnArray;
        }

        public override double[] GetSifDataArray()
        {
            // One slot shorter than the long form because the leading field count is left out.
            var returnArray = new double[Nfield - 1];
            returnArray[0] = Type;
            returnArray[1] = Subtype;
            returnArray[2] = Nrecs;
            returnArray[3] = Nbyte;
            return returnArray;
        }

        public sealed override void InitializeSif(double[] dataArray)
        {
            Nfield = 5;
            Type = (int)dataArray[0];
            Subtype = (int)dataArray[1];
            Nrecs = (int)dataArray[2];
            Nbyte = (int)dataArray[3];
        }

        public sealed override void Initialize(double[] dataArray)
        {
            // Values are read from index 1 onward because index 0 holds the field count.
            Nfield = 5;
            Type = (int)dataArray[1];
            Subtype = (int)dataArray[2];
            Nrecs = (int)dataArray[3];
            Nbyte = (int)dataArray[4];
        }
    }
}
