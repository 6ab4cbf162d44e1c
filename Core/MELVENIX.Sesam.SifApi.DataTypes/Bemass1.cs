/*
 * Holds one BEMASS1 card, made of an element number (Elno), Np positions in Xi and three Am values
 * per position, and converts it to and from two flat double arrays. Initialize and GetLfData use
 * the LF layout, which keeps the record length at index 0 and places every field one slot further
 * right than the SIF layout used by InitializeSif and GetSifDataArray. GetMassPoints and
 * GetDistributedMass read the arrays that either initializer fills; on a new card Np is 0, so both
 * return empty collections.
 */
using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [System.Serializable]
    [DebuggerDisplay("Id = {Elno}   Np = {Np}")]
    public class Bemass1 : Card
    {
        public Bemass1() : base("BEMASS1 ")
        {
        }

        public Bemass1(Bemass1 bemass1) : base("BEMASS1 ")
        {
            // Copies by writing the source to its LF array and reading that back, so the new card
            // gets its own Xi and Am arrays whenever Np is above zero.
            Initialize(bemass1.GetLfData());
        }

        // local Xi
        public double[] Xi { get; private set; }
        // Added masses
        public double[] Am { get; private set; }

        public int Np { get; private set; }
        public int Elno { get; private set; }


        public SortedSet<double> GetMassPoints()
        {
            var points = new SortedSet<double>();
            for (int i = 0; i < Np; i++)
            {
                // SortedSet.Add returns false for a value already present, so two equal positions
                // throw instead of being merged.
                if (!points.Add(Xi[i])) 
                    throw new ArgumentException("Bemass1.GetMassPoint: For Element = " + Elno.ToString(System.Globalization.CultureInfo.InvariantCulture) + " Illegal mass points are given.");
            }
            return points;
        }

        public SortedDictionary<double, double[]> GetDistributedMass()
        {
            var distributed = new SortedDictionary<double, double[]>();
            int j = 0;
            for (int i = 0; i < Np; i++)
            {
                // Am is grouped in triples, so Xi[i] maps to Am[3i..3i+2]; with Np = 2, Xi[1] gets
                // Am[3], Am[4] and Am[5]. SortedDictionary.Add throws ArgumentException on a
                // repeated position.
                distributed.Add(Xi[i], new[] { Am[j], Am[j + 1], Am[j + 2] });
                j += 3;
            } 
            return distributed;
        }

        public sealed override void Initialize(double[] dataArray) 
        {
            Elno = (int) dataArray[2];
            Np = (int) dataArray[4];

            // Np sets both array sizes; when it is 0 or less, neither array is assigned.
            if (Np > 0)
            {
                Xi = new double[Np];
                for (int i = 0; i < Np; i++)
                {
                    Xi[i] = dataArray[5 + i];
                }

                Am = new double[3 * Np];
                for (int i = 0; i < 3 * Np; i++)
                {
                    // Am starts right after the Np positions: with Np = 2, Xi is read from indexes
                    // 5 and 6 and Am from 7 through 12.
                    Am[i] = dataArray[5 + Np + i];
                }
            }
        }

        public override void InitializeSif(double[] dataArray)
        {
            Elno = (int) dataArray[1];
            Np = (int) dataArray[3];

            if (Np > 0)
            {
                Xi = new double[Np];
                for (int i = 0; i < Np; i++)
                {
                    Xi[i] = dataArray[4 + i];
                }

                Am = new double[3 * Np];
                for (int i = 0; i < 3 * Np; i++)
                {
                    Am[i] = dataArray[4 + Np + i];
                }
            }
        }

        public override double[] GetLfData()
        {
            // Five header slots, then Np positions, then 3*Np masses; with Np = 2 the array has 13
            // entries, and slots 1 and 3 stay 0.
            var dataArray = new double[5 + 4 * Np];

            dataArray[0] = dataArray.Length;
            dataArray[2] = Elno;
            dataArray[4] = Np;


            if (Np > 0)
            {
                for (int i = 0; i < Np; i++)
                {
                    dataArray[5 + i] = Xi[i];
                }

                for (int i = 0; i < 3 * Np; i++)
                {
                    dataArray[5 + Np + i] = Am[i];
                }
            }

            return dataArray;
        }

        public override double[] GetSifDataArray()
        {
            // Same order shifted one slot left, without the length field; with Np = 2 the array
            // has 12 entries.
            var dataArray = new double[4 + 4 * Np];

            dataArray[1] = Elno;
            dataArray[3] = Np;


            if (Np > 0)
            {
                for (int i = 0; i < Np; i++)
                {
                    dataArray[4 + i] = Xi[i];
                }

                for (int i = 0; i < 3 * Np; i++)
                {
                    dataArray[4 + Np + i] = Am[i];
                }
            }

            return dataArray;
        }
    }
}
