using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Element stresses in result points for a result case (RVSTRESS); the components are those of
    /// the referenced RDSTRESS card.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Nfield = {Nfield}   Ires = {Ires}   Iielno = {Iielno}   Irpalt = {Irpalt}   Irstrs = {Irstrs}   Icompl = {Icompl}   Nsp = {Nsp}   Lenrec = {Lenrec}")]
    public sealed class Rvstress : RvElementResults
    {
        public Rvstress() : base(DataDeckTypes.RVSTRESS) { }

        public Rvstress(double[] dataArray) : base(dataArray, DataDeckTypes.RVSTRESS) { }

        public Rvstress(Rdpoints rdpoints, Rdstress rdstress, bool complx = false)
            : base(rdpoints, rdstress, DataDeckTypes.RVSTRESS, complx) { }

        public Rvstress(bool complex, double[] dataArray, Rdpoints rdpoints, Rdielcor rdielcor, Rdstress rdstress)
            : base(complex, dataArray, rdpoints, rdielcor, rdstress, DataDeckTypes.RVSTRESS) { }

        /// <summary>Reference to the RDSTRESS card.</summary>
        [OutputRef(typeof(Rdstress))]
        public int Irstrs => Idresult;

        public override double[] GetLfData() => GetData(FillDataArray);

        public double[] GetTransformedData() => GetData(FillDataArrayTransformed);

        /// <summary>Lays out the RVSTRESS data array of one element for a result case: the header, then the stress components point by point (real and imaginary parts interleaved when complex).</summary>
        public static void CreateRvstressArray(int ires, IElementStressResultSpecification resultSpecification, List<IElementStressAndForce> resultPointStresses, out double[] dataArray)
        {
            bool complex = resultPointStresses.Any(s => s.Complex);
            int lenrec = resultSpecification.Rdstress.NumberOfStressComponents;
            int factor = complex ? 2 : 1;
            dataArray = new double[5 + resultPointStresses.Count * lenrec * factor];
            dataArray[0] = dataArray.Length;
            dataArray[1] = ires;
            dataArray[2] = resultSpecification.Rdpoints.ElementNumber;
            dataArray[3] = resultSpecification.Rdpoints.ResultPointAlternative;
            dataArray[4] = resultSpecification.Rdstress.StressComponentDefinitionNumber;
            for (int point = 0; point < resultPointStresses.Count; point++)
            {
                var stress = resultPointStresses[point];
                for (int i = 0; i < Math.Min(lenrec, stress.StressReal.Length); i++)
                {
                    int position = 5 + (point * lenrec + i) * factor;
                    dataArray[position] = stress.StressReal[i];
                    if (complex && stress.StressImag?.Length > i)
                    {
                        dataArray[position + 1] = stress.StressImag[i];
                    }
                }
            }
        }

        private double[] GetData(Action<double[]> fill)
        {
            double[] dataArray = new double[Nfield];
            dataArray[0] = Nfield;
            dataArray[1] = Ires;
            dataArray[2] = Iielno;
            dataArray[3] = Irpalt;
            dataArray[4] = Irstrs;
            fill(dataArray);
            return dataArray;
        }
    }

    /// <summary>
    /// Element strains in result points for a result case (RVSTRAIN); the components are those of
    /// the referenced RDSTRAIN card.
    /// </summary>
    [Serializable]
    public sealed class Rvstrain : RvElementResults
    {
        public Rvstrain() : base(DataDeckTypes.RVSTRAIN) { }

        public Rvstrain(double[] dataArray) : base(dataArray, DataDeckTypes.RVSTRAIN) { }

        /// <summary>Reference to the RDSTRAIN card.</summary>
        [OutputRef(typeof(Rdstrain))]
        public int Irstrn => Idresult;

        public override double[] GetLfData()
        {
            double[] dataArray = new double[Nfield];
            dataArray[0] = Nfield;
            dataArray[1] = Ires;
            dataArray[2] = Iielno;
            dataArray[3] = Irpalt;
            dataArray[4] = Irstrn;
            FillDataArray(dataArray);
            return dataArray;
        }
    }
}
