/*
 * Mass data for a two-noded element, held in two separate two-dimensional arrays that only this
 * assembly sets. Scale overrides the base method and leaves both arrays unchanged.
 */
namespace GALDALOR.Belvara.Commons.ElementModel
{
    public class TwoNodedElementMassMatrix : ElementMassMatrix
    {
        #region Class variables
        private double[,] massMatrix1;
        private double[,] massMatrix2;
        #endregion

        #region Properties
        public double[,] MassMatrix1 { get => massMatrix1; internal set => massMatrix1 = value; }
        public double[,] MassMatrix2 { get => massMatrix2; internal set => massMatrix2 = value; }
        #endregion

        public override void Scale(double lengthScaleFactor, double densityScaleFactor)
        {
        }
    }
}
