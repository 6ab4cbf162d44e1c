/*
 * Stores a matrix as a flat column-major array with 1-based indices, so entry (i, j) lives at i -
 * 1 + rows·(j - 1). In a 3x3 matrix, (2,3) is slot 7. AddIJ overwrites the entry rather than
 * accumulating into it.
 */
namespace MELVENIX.Sesam.Sif.FiniteElement
{
    public class ElementMatrix
    {
        private readonly double[] storage;
        public ElementMatrix(int numberOfRows,int numberOfColumns)
        {
            this.storage = new double[numberOfRows * numberOfColumns];
            NumberOfRows = numberOfRows;
        }

        public void AddIJ(int i, int j, double value)
        {
            storage[ComputeArrayLocation(i, j)] = value;
        }

        public double GetIJ(int i, int j)
        {
            return storage[ComputeArrayLocation(i, j)];
        }

        private int ComputeArrayLocation(int i,int j)
        {
            return (i + NumberOfRows * (j - 1)) - 1;
        }

        private int NumberOfRows { get; }
    }
}
