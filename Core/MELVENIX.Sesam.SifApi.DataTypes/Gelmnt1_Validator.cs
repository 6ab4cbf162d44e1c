/*
 * Turns a collection of Gelmnt1 card data into rows and a header for the SIF checker. One pass
 * finds the largest node count over all cards. A second pass rebuilds each card as a lightweight
 * ISifData whose values come from Gelmnt1.GetSifCheckerData, called with that shared maximum, and
 * the header is then sized to match. The passes must stay in this order because every row and the
 * header need the maximum, which is known only after all cards are read.
 */
using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Gelmnt1_Validator
    /// </summary>
    public class Gelmnt1_Validator
    {
        /// <summary>
        /// This method creates the column header from the data retrieved from the Gelmnt1-cards
        /// It also populates a list of SifCards (termed SifCardForGelmnt1Checker), which can be used when checking with Sif-checker
        /// </summary>
        /// <param name="dataList"></param>
        /// <param name="dataGelmnt1"></param>
        /// <returns></returns>
        public static string[] ComputeGelmnt1Header(IReadOnlyCollection<ISifData> dataList,  out List<ISifData> dataGelmnt1)
        {
            dataGelmnt1 = new List<ISifData>(dataList.Count);
            // With an empty collection the maximum stays 0, so the output list is empty and the
            // header holds only the seven fixed columns.
            int maxNodes = 0;
            foreach (var card in dataList)
            {
                var gelmnt1 = new Gelmnt1(card.Data, false);
                maxNodes = Math.Max(maxNodes, gelmnt1.NumberOfNodes);
            }

            foreach (var card in dataList)
            {
                var gelmnt1 = new Gelmnt1(card.Data, false);
                dataGelmnt1.Add(SifCardForGelmnt1ValidatorFactory.Create(gelmnt1.Name, gelmnt1.GetSifCheckerData(maxNodes)));
            }

            // The header has five fixed columns, one NODIN column per node and two trailing
            // columns. For maxNodes = 3 that is 10 entries, with NODIN(1) to NODIN(3) at indexes 5
            // to 7.
            var temp = new string[7 + maxNodes];
            temp[0] = "ELNOX";
            temp[1] = "ELNO";
            temp[2] = "ELTYP";
            temp[3] = "ELTYAD";
            temp[4] = "#Nodes";
            for (var j = 5; j < 5 + maxNodes; j++)
            {
                temp[j] = "NODIN(" + (j - 4).ToString(CultureInfo.InvariantCulture) + ")";
            }
            temp[5+maxNodes] = "ModelNode";
            temp[6+maxNodes] = "AddedMass";

            return temp;
        }

        internal static class SifCardForGelmnt1ValidatorFactory
        {
            internal static ISifData Create(string name, double[] data)
            {
                return new SifCardForGelmnt1Validator(name, data);
            }
        }

        internal class SifCardForGelmnt1Validator : ISifData
        {
            public SifCardForGelmnt1Validator(string id, params double[] data)
            {
                // Upper-cases the name and right-pads it to eight characters, so "gelmnt1" becomes
                // "GELMNT1 ". Longer names are kept whole, not cut.
                Ident = id.ToUpperInvariant().PadRight(8);
                Data = data;
            }
            public double[] Data { get; set; }

            public List<string> Text
            {
                get
                {
                    // TextList is never assigned in this class, so Text is null until a caller
                    // sets TextList.
                    return TextList;
                }
            }
            public void SetData(IEnumerable<double> data)
            {
                Data = data.ToArray();
            }

            public void SetData(IEnumerable<float> data)
            {
                Data = data.Select(i => (double)i).ToArray();
            }

            public void SetNewData(IEnumerable<double> data)
            {
                Data = data.ToArray();
            }

            public override string ToString()
            {
                return Ident.ToUpperInvariant();
            }

            public double this[int i]
            {
                get
                {
                    // Reading past the end returns 0 instead of throwing, while a negative index
                    // still throws. The setter writes straight into the array.
                    if (i >= Data.Length)
                    {
                        return 0;
                    }
                    return Data[i];
                }
                set { Data[i] = value; }
            }

            public string Ident { get; }
            public List<string> TextList { get; set; }
        }
    }
}
