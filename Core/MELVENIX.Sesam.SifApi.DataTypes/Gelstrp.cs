/*
 * Reads and writes a GELSTRP card in the LF layout, which has a leading field count, and in the
 * SIF layout, which has none. Only a card with Strptyp 0 carries an extra block of N2 × N3 values
 * after the five header integers. Either initializer sets Nfield, which then sizes both output
 * arrays, so one of them must run before any output.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("Id = {Strepono}   Type = {Strptyp}   N1 = {N1}   N2 = {N2}   N3 = {N3}")]
    public class Gelstrp : Card
    {
        public Gelstrp() : base("GELSTRP ")
        {
        }

        public int Strepono { get; private set; }
        public int Strptyp { get; private set; }
        public int N1 { get; private set; }
        public int N2 { get; private set; }
        public int N3 { get; private set; }
        public double[] x { get; private set; }

        public override void Initialize(double[] dataArray)
        {
            Strepono = (int)dataArray[1];
            Strptyp = (int)dataArray[2];
            N1 = (int)dataArray[3];
            N2 = (int)dataArray[4];
            N3 = (int)dataArray[5];
            if (Strptyp == 0)
            {
                // For N2 = 2 and N3 = 3, Nfield is 12 and six values are read from index 6 onward.
                // Any other Strptyp keeps Nfield at 6 and leaves x unassigned.
                Nfield = 6 + N2 * N3;
                var ix = 6;
                x = new double[N2 * N3];
                for (var i = 0; i < N2 * N3; i++)
                {
                    x[i] = dataArray[ix++];
                }
            }
            else
            {
                Nfield = 6;
            }
        }


        public override void InitializeSif(double[] dataArray)
        {
            Strepono = (int) dataArray[0];
            Strptyp = (int) dataArray[1];
            N1 = (int) dataArray[2];
            N2 = (int) dataArray[3];
            N3 = (int) dataArray[4];
            if (Strptyp == 0)
            {
                Nfield = 6 + N2 * N3;
                // The SIF layout has no leading count, so the header ends at index 4 and the
                // values start at 5. Nfield is still stored in LF terms.
                var ix = 5;
                x = new double[N2 * N3];
                for (var i = 0; i < N2 * N3; i++)
                {
                    x[i] = dataArray[ix++];
                }
            }
            else
            {
                Nfield = 6;
            }
        }

        public override double[] GetLfData()
        {
            var data = new double[Nfield];
            data[0] = Nfield;
            data[1] = Strepono;
            data[2] = Strptyp;
            data[3] = N1;
            data[4] = N2;
            data[5] = N3;
            if (Strptyp == 0)
            {
                var ix = 6;
                for (var i = 0; i < N2 * N3; i++)
                {
                    data[ix++] = x[i];
                }
            }
            return data;
        }

        public override double[] GetSifDataArray()
        {
            // One entry shorter than the LF array because the count is dropped. For the 2 by 3
            // example this gives 11 entries.
            var data = new double[Nfield-1];
            data[0] = Strepono;
            data[1] = Strptyp;
            data[2] = N1;
            data[3] = N2;
            data[4] = N3;
            if (Strptyp == 0)
            {
                var ix = 5;
                for (var i = 0; i < N2 * N3; i++)
                {
                    data[ix++] = x[i];
                }
            }
            return data;
        }
    }
}
