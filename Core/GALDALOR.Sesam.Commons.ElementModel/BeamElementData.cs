/*
 * Cross-section properties of a beam are held here; only this assembly can set them. Scale
 * converts all of them in place to a new length unit.
 */
namespace GALDALOR.Sesam.Commons.ElementModel
{
    public class BeamElementData
    {
        #region Static members

        #endregion

        #region Public Properties

        #region Section Properties
        public double Area { get; internal set; }
        public double Ix { get; internal set; }
        public double Iy { get; internal set; }
        public double Iyz { get; internal set; }
        public double Iz { get; internal set; }
        public double ShearAreaY { get; internal set; }
        public double ShearAreaZ { get; internal set; }
        public double ShearCenterY { get; internal set; }
        public double ShearCenterZ { get; internal set; }
        public double StaticAreaMomentY { get; internal set; }
        public double StaticAreaMomentZ { get; internal set; }
        public double Wxmin { get; internal set; }
        public double Wymin { get; internal set; }
        public double Wzmin { get; internal set; }
        #endregion

        #endregion

        /// <summary>
        /// Each property is multiplied by the length factor raised to its dimension: the second
        /// moments by the fourth power, the static moments and W values by the cube, the areas by
        /// the square, and the shear centre offsets once. For example, factor 10 turns Ix = 2 into
        /// 20000 and Area = 0.5 into 50.
        /// </summary>
        public void Scale(double lengthScaleFactor, double densityScaleFactor)
        {
            var length2 = lengthScaleFactor * lengthScaleFactor;
            var length3 = length2 * lengthScaleFactor;
            var length4 = length3 * lengthScaleFactor;
            Area *= length2;
            Ix *= length4;
            Iy *= length4;
            Iyz *= length4;
            Iz *= length4;
            ShearAreaY *= length2;
            ShearAreaZ *= length2;
            ShearCenterY *= lengthScaleFactor;
            ShearCenterZ *= lengthScaleFactor;
            StaticAreaMomentY *= length3;
            StaticAreaMomentZ *= length3;
            Wxmin *= length3;
            Wymin *= length3;
            Wzmin *= length3;
        }
    }
}
