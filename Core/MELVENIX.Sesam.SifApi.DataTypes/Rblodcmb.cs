/*
 * Holds the RBLODCMB card as a header of Nfield, Ires, Icompl and Nblc, followed by Nblc triples
 * of Llc, Fact and Phase kept in three parallel arrays. Every constructor except the parameterless
 * one goes through Initialize. The copy constructor serialises the source with GetLfData and
 * parses that result, so the copy gets its own arrays. The SIF entry points reuse the LF layout
 * unchanged, and GetSifText renders the parsed values as labelled lines.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("Nfield = {Nfield}   Ires = {Ires}   Icompl = {Icompl}   Nblc = {Nblc}")]
    public class Rblodcmb : Card
    {
        public Rblodcmb()
            : base("RBLODCMB")
        {
        }

        public Rblodcmb(IEnumerable<float> data)
            : base("RBLODCMB")
        {
            // Each float is widened to double before parsing, since Initialize only accepts
            // doubles.
            Initialize(data.Select(i => (double)i).ToArray());
        }
        public Rblodcmb(double[] data)
            : base("RBLODCMB")
        {
            Initialize(data);
        }
        public Rblodcmb(Rblodcmb rdlodcmb)
            : base("RBLODCMB")
        {
            // Re-parsing the source's serialised record, instead of sharing its array references,
            // keeps the copy independent of later changes to the source.
            Initialize(rdlodcmb.GetLfData());
        }

        [InputRef(new Type[] { })]
        public int Ires { get; set; }
        public int Icompl { get; set; }
        public int Nblc { get; set; }
        public int[] Llc { get; private set; }
        public double[] Fact { get; private set; }
        public double[] Phase { get; private set; }

        public override double[] GetLfData()
        {
            // Nfield sets the output length, so it must be at least 4 + 3 * Nblc for every triple
            // to fit.
            double[] i = new double[Nfield];
            i[0] = Nfield;
            i[1] = Ires;
            i[2] = Icompl;
            i[3] = Nblc;
            for (int j = 0; j < Nblc; j++)
            {
                int I = GetIndex(j);
                i[I] = Llc[j];
                i[I + 1] = Fact[j];
                i[I + 2] = Phase[j];
            }
            return i;
        }
        public override double[] GetSifDataArray()
        {
            return GetLfData();
        }
        /// <summary>
        /// Being sealed, this is always the implementation reached by the calls made from the
        /// constructors.
        /// </summary>
        public sealed override void Initialize(double[] dataArray)
        {
            Nfield = (int)dataArray[0];
            Ires = (int)dataArray[1];
            Icompl = (int)dataArray[2];
            Nblc = (int)dataArray[3];

            Llc = new int[Nblc];
            Fact = new double[Nblc];
            Phase = new double[Nblc];
            for (int i = 0; i < Nblc; i++)
            {
                int I = GetIndex(i);
                Llc[i] = (int)dataArray[I];
                Fact[i] = dataArray[I + 1];
                Phase[i] = dataArray[I + 2];
            }
        }
        public override void InitializeSif(double[] dataArray)
        {
            Initialize(dataArray);
        }

        public override string GetSifText()
        {
            // Scalars become one "name = value" line each, and each array becomes labelled text
            // through CoreDefinitions.GetString.
            return (string.Empty +
                   "Nfield = " + Nfield + Environment.NewLine +
                   "Ires = " + Ires + Environment.NewLine +
                   "Icompl = " + Icompl + Environment.NewLine +
                   "Nblc = " + Nblc + Environment.NewLine +
                   CoreDefinitions.GetString("Llc", Llc) +
                   CoreDefinitions.GetString("Fact", Fact) +
                   CoreDefinitions.GetString("Phase", Phase)
                   ).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Maps combination entry i to the index of its Llc value: entry 0 starts at 4 and entry 2
        /// starts at 10, with Fact and Phase in the next two slots.
        /// </summary>
        private static int GetIndex(int i)
        {
            return 4 + (i * 3);
        }
    }
}
