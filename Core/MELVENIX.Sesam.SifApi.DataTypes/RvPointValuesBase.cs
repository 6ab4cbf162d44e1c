using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Base of the element result cards with values in result points (RVSTRESS, RVSTRAIN,
    /// RVFORCES): after the five header fields come Lenrec values for each of the Nsp points; in
    /// complex data each value is followed by its imaginary part. Transformed values, when set,
    /// replace the values of their point on output through FillDataArrayTransformed.
    /// </summary>
    [Serializable]
    public class RvPointValuesBase : RvValuesBase
    {
        protected bool imagTransformedIsNotCreated;
        protected bool realTransformedIsNotCreated;

        public RvPointValuesBase(string name) : base(name) { }

        /// <summary>Internal element number (IIELNO).</summary>
        public int Iielno { get; set; }

        /// <summary>Result point alternative, the RDPOINTS reference (IRPALT).</summary>
        public int Irpalt { get; set; }

        /// <summary>Reference to the component definition card, e.g. RDSTRESS (third reference field).</summary>
        public int Idresult { get; set; }

        /// <summary>Number of result points.</summary>
        public int Nsp { get; set; }

        /// <summary>Number of values in each result point.</summary>
        public int Lenrec { get; set; }

        /// <summary>Real values, one array of Lenrec values for each result point.</summary>
        public List<double[]> Real { get; protected set; }

        /// <summary>Imaginary values of complex data, else null.</summary>
        public List<double[]> Imag { get; protected set; }

        public List<double[]> RealTransformed { get; protected set; }

        public List<double[]> ImagTransformed { get; protected set; }

        public void SetRealTransformed(int pointIndex, double[] values)
        {
            if (realTransformedIsNotCreated || RealTransformed == null)
            {
                RealTransformed = Copy(Real);
                realTransformedIsNotCreated = false;
            }
            RealTransformed[pointIndex] = values;
        }

        public void SetImagTransformed(int pointIndex, double[] values)
        {
            if (imagTransformedIsNotCreated || ImagTransformed == null)
            {
                ImagTransformed = Copy(Imag);
                imagTransformedIsNotCreated = false;
            }
            ImagTransformed[pointIndex] = values;
        }

        /// <summary>Reads the values that follow the five header fields.</summary>
        protected void FillRealAndComplex(double[] dataArray)
        {
            int offSetFactor = Icompl == 0 ? 1 : 2;
            Real = new List<double[]>(Nsp);
            Imag = Icompl == 0 ? null : new List<double[]>(Nsp);
            for (int point = 0; point < Nsp; point++)
            {
                var real = new double[Lenrec];
                var imag = new double[Icompl == 0 ? 0 : Lenrec];
                for (int i = 0; i < Lenrec; i++)
                {
                    int position = 5 + (point * Lenrec + i) * offSetFactor;
                    real[i] = dataArray[position];
                    if (Icompl != 0)
                    {
                        imag[i] = dataArray[position + 1];
                    }
                }
                Real.Add(real);
                Imag?.Add(imag);
            }
        }

        /// <summary>Writes the values after the five header fields.</summary>
        protected void FillDataArray(double[] dataArray) => Fill(dataArray, Real, Imag);

        /// <summary>As FillDataArray, with the transformed values where they are set.</summary>
        protected void FillDataArrayTransformed(double[] dataArray) =>
            Fill(dataArray, RealTransformed ?? Real, ImagTransformed ?? Imag);

        private void Fill(double[] dataArray, List<double[]> real, List<double[]> imag)
        {
            int offSetFactor = Icompl == 0 ? 1 : 2;
            for (int point = 0; point < Nsp; point++)
            {
                for (int i = 0; i < Lenrec; i++)
                {
                    int position = 5 + (point * Lenrec + i) * offSetFactor;
                    dataArray[position] = real[point][i];
                    if (Icompl != 0)
                    {
                        dataArray[position + 1] = imag[point][i];
                    }
                }
            }
        }

        private static List<double[]> Copy(List<double[]> values) =>
            values?.ConvertAll(v => (double[])v.Clone()) ?? [];
    }
}
