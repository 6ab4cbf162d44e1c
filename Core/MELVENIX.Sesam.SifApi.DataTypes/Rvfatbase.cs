using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// A basic class for fatique calculation zone section and hot spots
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Nfield = {Nfield}   Ires = {Ires}   Iielno = {Iielno}   Ieres = {Ieres}   Irno = {Irno}   Ifatyp = {Ifatyp}   Ieltyp = {Ieltyp}   Npos = {Npos}   Nparam = {Nparam}")]
    public class Rvfatbase : RvValuesBase
    {
        /// <summary>
        /// List of params
        /// </summary>
        public List<IParams> ListOfParams;

        /// <summary>
        /// List of positions
        /// </summary>
        public List<IPos> ListOfPositions;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Rvfatbase(string name) : base(name)
        {

        }
        /// <summary>
        /// Element the card is attached to.
        /// </summary>
        public int Iielno { get; protected set; }

        /// <summary>
        /// The result element definition number the card is attached to.
        /// </summary>
        public int Ieres { get; protected set; }

        /// <summary>
        /// Result point report definiton index.
        /// </summary>
        public int Irno { get; protected set; }

        /// <summary>
        /// Fatique definition type. 0 -- Zone preferred (1 -- Sections).
        /// </summary>
        public int Ifatyp { get; protected set; }

        /// <summary>
        /// Element type (0 - member,...)
        /// </summary>
        public int Ieltyp { get; protected set; }

        /// <summary>
        /// Number of positions
        /// </summary>
        public int Npos { get; protected set; }

        /// <summary>
        /// Number of parameters
        /// </summary>
        public int Nparam { get; protected set; }

        /// <summary>
        /// Returns the data of the card as LF data array. Not supported by this base class.
        /// </summary>
        /// <returns>The double array with the data.</returns>
        public override double[] GetLfData()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the data of the card as SIF text array. Not supported by this base class.
        /// </summary>
        /// <returns>The double array with the data.</returns>
        public override double[] GetSifDataArray()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Initialize all properties from a double array. Not supported by this base class.
        /// </summary>
        /// <param name="dataArray">A double array containing the data of this instance.</param>
        public override void Initialize(double[] dataArray)
        {
            throw new NotImplementedException();
        }

        public override void InitializeSif(double[] dataArray)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Supplies the built in params
        /// </summary>
        /// <param name="idx">The actuall index</param>
        /// <param name="dataArray">The array of the data</param>
        protected void BuildListOfParams(ref int idx, double[] dataArray)
        {
            // Each parameter uses 2 slots (Iparam, Param). idx is advanced by reference, so the
            // caller continues reading right after the last parameter.
            this.ListOfParams = new List<IParams>(this.Nparam);
            for (int i = 0; i < this.Nparam; i++)
            {
                IParams param = ParamsFactory.Create();
                param.Iparam = (int)dataArray[idx++];
                param.Param = dataArray[idx++];
                this.ListOfParams.Add(param);
            }
        }

        /// <summary>
        /// Supplies the built in positions
        /// </summary>
        /// <param name="idx">The actuall index</param>
        /// <param name="dataArray">The array of the data</param>
        protected void BuildListOfPositions(ref int idx, double[] dataArray)
        {
            this.ListOfPositions = new List<IPos>(this.Npos);
            for (int i = 0; i < this.Npos; i++)
            {
                // Each position uses a 4-field header (Ipos, Iname, Ijoint, Nhots) followed by
                // Nhots triples of hot-spot number, damage and cycles. A position with 2 hot spots
                // therefore takes 4 + 6 = 10 slots.
                IPos pos = PosFactory.Create((int)dataArray[idx], (int)dataArray[idx + 1],
                    (int)dataArray[idx + 2], (int)dataArray[idx + 3]);
                idx = idx + 4;
                pos.HotSpots = new List<IHotSpot>(pos.Nhots);
                for (int j = 0; j < pos.Nhots; j++)
                {
                    pos.HotSpots.Add(HotSpotFactory.Create((int)dataArray[idx], dataArray[idx + 1], dataArray[idx + 2]));
                    idx = idx + 3;
                }
                this.ListOfPositions.Add(pos);
            }
        }

        /// <summary>
        /// Fills an array with the params and positions
        /// </summary>
        /// <param name="idx">The actuall index</param>
        /// <param name="data">The array to be filled</param>
        protected void GetParamsAndPositions(int idx, double[] data)
        {
            // Parameters must be written before positions, the same order the Build methods read
            // them. Both lists must already be built, or this throws on null.
            foreach (IParams param in this.ListOfParams)
            {
                data[idx++] = param.Iparam;
                data[idx++] = param.Param;
            }

            foreach (IPos pos in this.ListOfPositions)
            {
                data[idx++] = pos.Ipos;
                data[idx++] = pos.Iname;
                data[idx++] = pos.Ijoint;
                // Nhots is written as stored, not as HotSpots.Count. If the two differ, the array
                // no longer parses back the same way.
                data[idx++] = pos.Nhots;
                foreach (IHotSpot hotSpot in pos.HotSpots)
                {
                    data[idx++] = hotSpot.Ihotspot;
                    data[idx++] = hotSpot.Damage;
                    data[idx++] = hotSpot.Cycles;
                }
            }
        }
    }   
}
