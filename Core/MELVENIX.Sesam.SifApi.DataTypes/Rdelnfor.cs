/*
 * Parses an RDELNFOR record of Nfield, Relnf and Lenrec followed by Lenrec component codes, each
 * cast to RdelnforCompRef, and GetLfData writes the same layout back. Comparison by value looks
 * only at the decoded code arrays.
 */
using System;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    using static Core.CoreDefinitions;

    [Serializable]
    public class Rdelnfor : Card, IByValueComparable<Rdelnfor>
    {
        public Rdelnfor()
            : base("RDELNFOR")
        {
        }

        public RdelnforCompRef[] Icomp { get; private set; }
        public int Lenrec { get; private set; }
        [InputRef(new Type[] { typeof(Rvelnfor) })]
        public int Relnf { get; set; }

        public bool CompareToByValue(Rdelnfor compareTo)
        {
            // Relnf, Lenrec and Nfield take no part here, so two cards with equal codes but
            // different Relnf compare equal.
            RdelnforCompRef[] a = Icomp;
            RdelnforCompRef[] b = compareTo.Icomp;
            return a.CompareByValue(b);
        }

        public override double[] GetLfData()
        {
            double[] x = new double[Nfield];
            x[0] = Nfield;
            x[1] = Relnf;
            x[2] = Lenrec;
            for (int i = 0; i < Lenrec; i++)
            {
                // Enum codes go back out as their integer values, reversing the cast made in
                // Initialize.
                x[3 + i] = (int)Icomp[i];
            }
            return x;
        }

        public override double[] GetSifDataArray()
        {
            throw new NotImplementedException("Rdelnfor.GetSifDataArray()");
        }

        public override void Initialize(double[] dataArray)
        {
            Nfield = (int)dataArray[0];
            Relnf = (int)dataArray[1];
            Lenrec = (int)dataArray[2];

            Icomp = new RdelnforCompRef[Lenrec];
            for (int i = 0; i < Lenrec; i++)
            {
                // The double is first cast to int, which truncates it, so 3.0 becomes the enum
                // member with value 3.
                Icomp[i] = (RdelnforCompRef)(int)dataArray[3 + i];
            }
        }

        public override void InitializeSif(double[] dataArray)
        {
            throw new NotImplementedException("Rdelnfor.InitializeSif()");
        }
    }
}
