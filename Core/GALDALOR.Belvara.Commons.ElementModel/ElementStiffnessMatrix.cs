namespace GALDALOR.Belvara.Commons.ElementModel
{
    /// <summary>
    /// Holds an element stiffness matrix; Scale currently leaves it unchanged.
    /// </summary>
    public class ElementStiffnessMatrix
    {
        private readonly int numberOfNodes;
        private readonly double[,] stiffnessMatrix;

        public int NumberOfNodes => numberOfNodes;

        public double[,] StiffnessMatrix => stiffnessMatrix;

        /// <summary>
        /// Keeps the caller's array without copying, so later changes to it show through
        /// StiffnessMatrix. NumberOfNodes is never set and stays 0.
        /// </summary>
        public ElementStiffnessMatrix(double[,] stiffnessMatrix)
        {
            this.stiffnessMatrix = stiffnessMatrix;
        }

        /// <summary>
        /// Scale the stiffness matrix with a lengthScaleFactor and a densityScale.
        /// </summary>
        /// <param name="lengthScaleFactor"></param>
        /// <param name="densityScaleFactor"></param>
        public void Scale(double lengthScaleFactor, double densityScaleFactor)
        {

        }

    }
}
