/*
 * Holds a set-membership record made of four integer header values followed by a variable-length
 * list of member numbers in Irmemb. The LF array starts with Nfield, the total length, so the
 * member count is derived as Nfield minus 5 and not stored. Initialize reads that layout and
 * GetLfData writes it back. InitializeSif reads the same layout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("Isref = {Isref}   Index = {Index}   Istype = {Istype}   Isorig = {Isorig}")]
    public class Gsetmemb : Card
    {
        #region Constructors
        public Gsetmemb() : base("GSETMEMB")
        {
        }
        public Gsetmemb(double[] data, bool isSifData = true) : base("GSETMEMB")
        {
            if (isSifData) InitializeSif(data);
            else Initialize(data);
        }
        public Gsetmemb(int isref, int index, int istype, int isorig, int[] irembs) : base("GSETMEMB")
        {
            Isref = isref;
            Index = index;
            Istype = istype;
            Isorig = isorig;
            // The array is cloned, so later changes to the caller's irembs do not alter this
            // record, and Nfield then counts the five header slots plus the members.
            Irmemb = (int[])irembs.Clone();
            Nfield = 5 + irembs.Length;
        }
        #endregion
        #region Properties
        public int Index { get; private set; }

        public int Istype { get; private set; }

        public int Isorig { get; private set; }

        public int[] Irmemb { get; private set; }

        public int Isref { get; private set; }

        /// <summary>
        /// Derived from Nfield, so it only has meaning after Initialize or the five-argument
        /// constructor has set Nfield.
        /// </summary>
        public int Nmemb { get { return Nfield - 5; } }
        #endregion
        #region Public
        public override double[] GetLfData()
        {
            // Requires Irmemb to be set, and the output length is 5 plus Irmemb.Length.
            var list = new List<double>() { Nfield, Isref, Index, Istype, Isorig };
            list.AddRange(Irmemb.Select(item => (double)item));
            return list.ToArray();
        }
        public override double[] GetSifDataArray()
        {
            throw new NotImplementedException("Gsetmemb.GetSifDataArray()");
        }
        public sealed override void Initialize(double[] dataArray)
        {
            Nfield = (int)dataArray[0];
            Isref = (int)dataArray[1];
            Index = (int)dataArray[2];
            Istype = (int)dataArray[3];
            Isorig = (int)dataArray[4];
            // For example, {7, 1, 2, 3, 4, 10, 11} gives Nfield 7, Nmemb 2 and Irmemb {10, 11}, so
            // indices 5 up to Nfield - 1 must exist.
            Irmemb = new int[Nmemb];
            for (int ndx = 0; ndx < Nmemb; ndx++)
            {
                Irmemb[ndx] = (int)dataArray[5 + ndx];
            }
        }
        public sealed override void InitializeSif(double[] dataArray)
        {
            Initialize(dataArray);
        }
        #endregion
    }
}
