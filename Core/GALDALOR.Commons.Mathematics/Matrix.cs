namespace GALDALOR.Commons.Mathematics
{
    /// <summary>
    /// A dense matrix of doubles; MassMatrix converts to and from it.
    /// </summary>
    public class Matrix
    {
        private readonly double[,] values;

        public Matrix(int rows, int columns)
        {
            values = new double[rows, columns];
        }

        public int Rows => values.GetLength(0);

        public int Columns => values.GetLength(1);

        public double this[int row, int column]
        {
            get => values[row, column];
            set => values[row, column] = value;
        }
    }
}
