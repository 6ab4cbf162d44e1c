/*
 * Reads and writes a fatigue-damage record with positions of variable length: each position has
 * its own property pairs and its own list of hot spots, and each hot spot has its own property
 * pairs. Initialize walks the array with one shared cursor, which AddPropertiesToPosition and
 * AddHotSpotsToPosition advance by reference. Every parsed position goes into an ordered private
 * list that GetLfData and GetInterpretation iterate, and FinalizePosition also indexes positions
 * by positive Ipos. GetLfData writes the same walk back out, and GetInterpretation turns the
 * parsed tree into indented text with descriptions looked up through CoreDefinitions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using MELVENIX.Sesam.SifApi.Core;


namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("Nfield = {Nfield}   FatprpId = {FatprpId}   Imem = {Imem}   Npos = {Npos}")]
    public class Rdfatdmg : Card
    {
        /// <summary>
        /// Sorted by Ipos, this holds only the first position seen for each positive Ipos.
        /// </summary>
        public SortedDictionary<int, IPositionEntry> ListOfPos;
        /// <summary>
        /// All positions in record order, including repeated Ipos values and positions whose Ipos
        /// is zero or below.
        /// </summary>
        private List<IPositionEntry> _listOfPos;
        /// <summary>
        /// Later positions whose Ipos repeats one already in ListOfPos, grouped by Ipos; the
        /// dictionary is created only when the first repeat appears.
        /// </summary>
        private readonly Lazy<SortedDictionary<int, List<IPositionEntry>>> _listOfMultiplePositions = new Lazy<SortedDictionary<int, List<IPositionEntry>>>();

        public Rdfatdmg()
            : base("RDFATDMG")
        {
        }

        public int FatprpId { get; protected set; }
        public int Imem { get; protected set; }
        public int Npos { get; protected set; }

        /// <summary>
        /// Scans the properties for code 1 (member position), code 3 (beam position) and code 8
        /// (SCF rule, turned into trimmed text through CoreDefinitions). Any output that is not
        /// found keeps -1, -1 or the placeholder text.
        /// </summary>
        public static void GetRdfatDmgMemberPositionAndBeamPosition(List<IParams> positionProperties, out double memberPosition, out double beamPosition, out string scfCalculationRule)
        {
            memberPosition = -1;
            beamPosition = -1;
            scfCalculationRule = "*** Not set ***";
            var setValues = 0;
            foreach (var prop in positionProperties)
            {
                if (prop.Iparam == 1)
                {
                    memberPosition = prop.Param;
                    setValues++;
                }
                else if (prop.Iparam == 3)
                {
                    beamPosition = prop.Param;
                    setValues++;
                }
                else if (prop.Iparam == 8)
                {
                    scfCalculationRule = CoreDefinitions.GetRdfatdmgPositionFatigueProperties(8, Convert.ToInt32(prop.Param)).Trim();
                    setValues++;
                }

                // The counter also counts repeated codes, so the loop ends at the third match of
                // any kind.
                if (setValues > 2)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// This needs Initialize to have run, because _listOfPos is only created there; the stored
        /// Npos and the real list length are both printed.
        /// </summary>
        public override List<string> GetInterpretation()
        {
            var fatLines = new List<string>
            {
                "Nfield = " + Nfield.ToString(CultureInfo.InvariantCulture),
                "FatprpId = " + FatprpId.ToString(CultureInfo.InvariantCulture),
                "Imem = " + Imem.ToString(CultureInfo.InvariantCulture),
                "Npos = " + Npos.ToString(CultureInfo.InvariantCulture),
                "Number of positions = " + _listOfPos.Count.ToString(CultureInfo.InvariantCulture)
            };

            foreach (var pos in _listOfPos)
            {
                fatLines.Add(CoreDefinitions.GetBlanks(3) + "Ipos = " + pos.Ipos.ToString(CultureInfo.InvariantCulture));
                fatLines.Add(CoreDefinitions.GetBlanks(3) + "Iname = " + pos.Iname.ToString(CultureInfo.InvariantCulture));
                fatLines.Add(CoreDefinitions.GetBlanks(3) + "Ijoint = " + pos.Ijoint.ToString(CultureInfo.InvariantCulture));
                fatLines.Add(CoreDefinitions.GetBlanks(3) + "Irsncurv = " + pos.Irsncurv.ToString(CultureInfo.InvariantCulture));

                // Property lines follow the four position fields, and the hot-spot block comes
                // after them, so the output matches the record order.
                fatLines.AddRange(GetPositionPropertyData(pos));

                fatLines.AddRange(GetPositionHotSpotData(pos));

            }
            return fatLines;
        }
        public override double[] GetLfData()
        {
            // The output length follows Nfield, which fits the walk below when Nfield matches the
            // record that Initialize parsed.
            double[] dataArray = new double[Nfield];
            dataArray[0] = Nfield;
            dataArray[1] = FatprpId;
            dataArray[2] = Imem;
            dataArray[3] = Npos;
            // ind is the running write cursor. The stored counts Nposprop and Nhots are written,
            // but the loops follow the real lists, which Initialize built to those same sizes.
            int ind = 4;
            foreach (var pos in _listOfPos)
            {
                dataArray[ind++] = pos.Ipos;
                dataArray[ind++] = pos.Iname;
                dataArray[ind++] = pos.Ijoint;
                dataArray[ind++] = pos.Irsncurv;
                dataArray[ind++] = pos.Nposprop;
                foreach (var prop in pos.PositionProperties)
                {
                    dataArray[ind++] = prop.Iparam;
                    dataArray[ind++] = prop.Param;
                }

                dataArray[ind++] = pos.Nhots;
                foreach (var hot in pos.HotSpots)
                {
                    dataArray[ind++] = hot.Ihotspot;
                    dataArray[ind++] = hot.Nproperties;
                    foreach (var prop in hot.Properties)
                    {
                        dataArray[ind++] = prop.Iparam;
                        dataArray[ind++] = prop.Param;
                    }
                }
            }
            return dataArray;
        }
        public override double[] GetSifDataArray()
        {
            return GetLfData();
        }
        public override void Initialize(double[] dataArray)
        {
            Nfield = (int)dataArray[0];
            FatprpId = (int)dataArray[1];
            Imem = (int)dataArray[2];
            Npos = (int)dataArray[3];

            // Both collections are rebuilt, so a second call discards the positions parsed before.
            ListOfPos = new SortedDictionary<int, IPositionEntry>();
            _listOfPos = new List<IPositionEntry>();
            int ind = 4;

            // Worked size: a position with Nposprop 2 and one hot spot with 1 property uses 5 +
            // 2*2 + 1 + 2 + 1*2 = 14 values.
            for (var i = 0; i < Npos; i++)
            {
                var pos = new PosEntry
                {
                    Ipos = (int)dataArray[ind++],
                    Iname = (int)dataArray[ind++],
                    Ijoint = (int)dataArray[ind++],
                    Irsncurv = (int)dataArray[ind++],
                    Nposprop = (int)dataArray[ind++],
                };

                // ind is passed by reference, so each helper leaves it at the first value after
                // what it consumed; the order of properties, then Nhots, then hot spots must match
                // the record.
                AddPropertiesToPosition(dataArray, pos, ref ind);

                pos.Nhots = (int)dataArray[ind++];
                AddHotSpotsToPosition(dataArray, pos, ref ind);

                FinalizePosition(pos);

                _listOfPos.Add(pos);
            }
        }

        public override void InitializeSif(double[] dataArray)
        {
            Initialize(dataArray);
        }

        /// <summary>
        /// Reads pos.Nposprop (Iparam, Param) pairs starting at idx; a count of zero gives an empty
        /// list and consumes nothing.
        /// </summary>
        private void AddPropertiesToPosition(double[] dataArray, PosEntry pos, ref int idx)
        {
            pos.PositionProperties = new List<IParams>(pos.Nposprop);
            for (var j = 0; j < pos.Nposprop; j++)
            {
                var prop = new Params
                {
                    Iparam = (int)dataArray[idx++],
                    Param = dataArray[idx++],
                };
                pos.PositionProperties.Add(prop);
            }
        }
        /// <summary>
        /// Each hot spot is read as Ihotspot and Nproperties, followed by that many (Iparam, Param)
        /// pairs.
        /// </summary>
        private void AddHotSpotsToPosition(double[] dataArray, PosEntry pos, ref int idx)
        {
            pos.HotSpots = new List<IHotSpotEntry>();
            for (var j = 0; j < pos.Nhots; j++)
            {
                var hot = new HotSpotEntry
                {
                    Ihotspot = (int)dataArray[idx++],
                    Nproperties = (int)dataArray[idx++],
                };
                hot.Properties = new List<IParams>(hot.Nproperties);
                for (var k = 0; k < hot.Nproperties; k++)
                {
                    var prop = new Params
                    {
                        Iparam = (int)dataArray[idx++],
                        Param = dataArray[idx++],
                    };
                    hot.Properties.Add(prop);
                }

                pos.HotSpots.Add(hot);
            }
        }
        private void FinalizePosition(PosEntry pos)
        {
            // A position with Ipos zero or negative stays only in _listOfPos and is never indexed.
            if (pos.Ipos <= 0) return;
            // A repeated Ipos does not replace the first entry: with two positions numbered 5,
            // ListOfPos[5] stays the first one, and the second goes into the group under key 5.
            if (ListOfPos.ContainsKey(pos.Ipos))
            {
                if (!_listOfMultiplePositions.Value.TryGetValue(pos.Ipos, out var list))
                {
                    list = new List<IPositionEntry>();
                    _listOfMultiplePositions.Value.Add(pos.Ipos, list);
                }
                list.Add(pos);
                return;
            }

            ListOfPos.Add(pos.Ipos, pos);
        }
        private static List<string> GetPositionPropertyData(IPositionEntry pos)
        {
            var fatLines = new List<string>
            {
                CoreDefinitions.GetBlanks(3) + "Nposprop = " + pos.Nposprop.ToString(CultureInfo.InvariantCulture),
                CoreDefinitions.GetBlanks(3) + "Number of fatigue properties = " + pos.PositionProperties.Count.ToString(CultureInfo.InvariantCulture)
            };
            foreach (var prp in pos.PositionProperties)
            {
                // Each line joins the code, the value and the description CoreDefinitions gives
                // for that code and value, with the value turned into an int by Convert.ToInt32.
                var posLine = CoreDefinitions.GetBlanks(6) + "IPosprp = " + prp.Iparam.ToString(CultureInfo.InvariantCulture);
                posLine += ",";
                posLine += CoreDefinitions.GetBlanks(3) + "Posprp = " + prp.Param.ToString(CultureInfo.InvariantCulture);
                posLine += ",";
                posLine += CoreDefinitions.GetRdfatdmgPositionFatigueProperties(prp.Iparam, Convert.ToInt32(prp.Param));

                fatLines.Add(posLine);
            }
            return fatLines;
        }
        private static List<string> GetPositionHotSpotData(IPositionEntry pos)
        {
            var fatLines = new List<string>
            {
                CoreDefinitions.GetBlanks(3)+ "Nhots = " + pos.Nhots.ToString(CultureInfo.InvariantCulture),
                CoreDefinitions.GetBlanks(3) + "Number of hot spots = " + pos.HotSpots.Count.ToString(CultureInfo.InvariantCulture)
            };
            foreach (var hot in pos.HotSpots)
            {
                // One header line is written per hot spot, then one line per hot-spot property;
                // the hot-spot description depends only on the property code, not on its value.
                var posLine = CoreDefinitions.GetBlanks(6) + "IHot = " + hot.Ihotspot.ToString(CultureInfo.InvariantCulture);
                posLine += ",";
                posLine += CoreDefinitions.GetBlanks(3) + "NHotPrp = " + hot.Nproperties.ToString(CultureInfo.InvariantCulture);
                posLine += ",";
                fatLines.Add(posLine);

                foreach (var fatigueProp in hot.Properties)
                {
                    var propLine = CoreDefinitions.GetBlanks(6) + "IHotprp = " + fatigueProp.Iparam.ToString(CultureInfo.InvariantCulture);
                    propLine += ",";
                    propLine += CoreDefinitions.GetBlanks(3) + "Hotprp = " + fatigueProp.Param.ToString(CultureInfo.InvariantCulture);
                    propLine += ",";
                    propLine += CoreDefinitions.GetRdfatdmgHotSpotFatigueProperties(fatigueProp.Iparam);

                    fatLines.Add(propLine);
                }
            }
            return fatLines;
        }

        /// <summary>
        /// Pairs a position property code and value with its trimmed description, which is computed
        /// once in the constructor.
        /// </summary>
        public class RdfatdmgFatigueProperties
        {
            public RdfatdmgFatigueProperties(int iposprp, double posprp)
            {
                Iposprp = iposprp;
                Posprp = posprp;
                Description = CoreDefinitions.GetRdfatdmgPositionFatigueProperties(iposprp, Convert.ToInt32(posprp)).Trim();
            }

            public int Iposprp { get; }
            public double Posprp { get; }
            public string Description { get; }
        }
    }
}
