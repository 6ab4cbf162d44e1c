/*
 * Represents a GELTH thickness card and accepts short inputs. A missing Ishear, or missing Nint
 * and Ishear, defaults to 0, and fewer values than that throws. The LF layout carries a leading
 * field count and the SIF layout does not, so each index in InitializeSif is one lower than in
 * Initialize. Output is always the full form, so a short input is written back with the defaults
 * filled in.
 */
using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [DebuggerDisplay("Id = {Geono}   Th = {Th}   Nint = {Nint}   Ishear = {Ishear}")]
    public class Gelth : Geometry
    {
        /// <summary>
        /// A static method to make the transition to the new naming convention a bit smoother
        /// </summary>
        /// <param name="sortedListOfSifGelth"></param>
        /// <returns></returns>
        public static SortedDictionary<int, Gelth> ConvertSortedListOfISifCard(SortedDictionary<int, ISifData> sortedListOfSifGelth)
        {
            var res = new SortedDictionary<int, Gelth>();
            foreach (var pair in sortedListOfSifGelth)
            {
                // The stored data are read with isSifData false, that is, in the LF layout with
                // Geono at index 1. Keys are copied unchanged, and an empty input gives an empty
                // result.
                res.Add(pair.Key, new Gelth(pair.Value.Data, false));
            }
            return res;
        }

        public Gelth() : base("GELTH   ")
        {
        }

        public Gelth(double[] data, bool isSifData = true) : base("GELTH   ")
        {
            if (isSifData)
            {
                InitializeSif(data);
            }
            else
            {
                Initialize(data);
            }
        }

        public int Nint { get; private set; }
        public double Th { get; private set; }
        public int Ishear { get; private set; }

        public sealed override void Initialize(double[] dataArray)
        {
            // An input of length 5 or more reads all four fields and ignores anything extra.
            // Length 4 lacks Ishear, and length 3 has only Geono and Th.
            if (dataArray.Length > 4)
            {
                Geono = (int)dataArray[1];
                Th = dataArray[2];
                Nint = (int)dataArray[3];
                Ishear = (int)dataArray[4];
            }
            else if (dataArray.Length == 4)
            {
                Geono = (int)dataArray[1];
                Th = dataArray[2];
                Nint = (int)dataArray[3];
                Ishear = 0;
            }
            else if (dataArray.Length == 3)
            {
                Geono = (int)dataArray[1];
                Th = dataArray[2];
                Nint = 0;
                Ishear = 0;
            }
            else
            {
                throw new InvalidOperationException("Gelth.Initialize -- Incomplete data - cannot build thickness");
            }
        }

        public sealed override void InitializeSif(double[] dataArray)
        {
            // Same cases as Initialize, each one value shorter: 4 or more is full, 3 lacks Ishear,
            // and 2 has only Geono and Th.
            if (dataArray.Length > 3)
            {
                Geono = (int)dataArray[0];
                Th = dataArray[1];
                Nint = (int)dataArray[2];
                Ishear = (int)dataArray[3];
            }
            else if (dataArray.Length == 3)
            {
                Geono = (int)dataArray[0];
                Th = dataArray[1];
                Nint = (int)dataArray[2];
                Ishear = 0;
            }
            else if (dataArray.Length == 2)
            {
                Geono = (int)dataArray[0];
                Th = dataArray[1];
                Nint = 0;
                Ishear = 0;
            }
            else
            {
                throw new InvalidOperationException("Gelth.InitializeSif -- Incomplete data - cannot build thickness");
            }
        }

        public override double[] GetLfData()
        {
            var data = new double[5];
            // The count is always 5, whatever length the card was read from.
            data[0] = data.Length;
            data[1] = Geono;
            data[2] = Th;
            data[3] = Nint;
            data[4] = Ishear;
            return data;
        }

        public override double[] GetSifDataArray()
        {
            return new double[]{Geono, Th, Nint, Ishear};
        }
    }
}
