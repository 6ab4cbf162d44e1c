/*
 * Bundles the inputs for one stress computation: an integer IPO and copies of the displacement,
 * initial stress and initial strain arrays.
 */
namespace MELVENIX.Sesam.Sif.FiniteElement.Data
{
    public class StressComputerData
    {
        public StressComputerData(int ipo, double[] displacements, double[] initialStress, double[] initialStrain)
        {
            // Every array is copied, so the caller can reuse its buffers. A null array throws
            // NullReferenceException in NewArray.
            this.Displacements = this.NewArray(displacements);
            this.InitialStress = this.NewArray(initialStress);
            this.InitialStrain = this.NewArray(initialStrain);
            this.IPO = ipo;
        }

        /// <summary>
        /// The arrays are copied again rather than shared with the source, so the two objects can
        /// be changed independently.
        /// </summary>
        public StressComputerData(StressComputerData stressComputerData)
        {
            this.Displacements = NewArray(stressComputerData.Displacements);
            this.InitialStress = NewArray(stressComputerData.InitialStress);
            this.InitialStrain = NewArray(stressComputerData.InitialStrain);
            this.IPO = stressComputerData.IPO;
        }

        private double[] NewArray(double[] array)
        {
            double[] newArray = new double[array.Length];
            for (int i = 0; i < newArray.Length; i++)
            {
                newArray[i] = array[i];
            }
            return newArray;
        }

        public int IPO { get; private set; }

        public double[] Displacements { get; private set; }

        public double[] InitialStress { get; private set; }

        public double[] InitialStrain { get; private set; }
    }
}
