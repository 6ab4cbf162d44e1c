/*
 * Supplies stress-point sets for each element type. ElementStressPointsData holds a point count,
 * the coordinate arrays AI and AJ, and the weights H, all copied from their sources. The base
 * ElementStressPoints throws NotImplementedException from every public getter, so a subclass must
 * override the getters it supports; subclasses can build their results with GetGaussRule or
 * GetTriangleRule.
 */
using System;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    public class ElementStressPointsData
    {
        /// <summary>
        /// One-dimensional form: AJ is set to an empty array. numberOfPoints is stored as given and
        /// is not checked against the array lengths.
        /// </summary>
        public ElementStressPointsData(int numberOfPoints, double[] ai, double[] h)
        {
            NumberOfPoints = numberOfPoints;
            AI = NewArray(ai);
            AJ = new double[0];
            H = NewArray(h);
        }

        public ElementStressPointsData(NumInt.HammerData data)
        {
            NumberOfPoints = data.NumberOfPoints;
            AI = NewArray(data.AI);
            AJ = NewArray(data.AJ);
            H = NewArray(data.H);
        }

        public int NumberOfPoints { get; private set; }
        public double[] AI { get; private set; }
        public double[] AJ { get; private set; }
        public double[] H { get; private set; }

        /// <summary>
        /// Copies element by element, so later changes to the source array do not reach this
        /// object. A null array throws NullReferenceException.
        /// </summary>
        private double[] NewArray(double[] array)
        {
            double[] tmpArray = new double[array.Length];
            for (int i = 0; i < tmpArray.Length; i++)
            {
                tmpArray[i] = array[i];
            }

            return tmpArray;
        }
    }

    /// <summary>
    /// Every virtual getter here throws, so calling one on a subclass that does not override it
    /// fails at run time.
    /// </summary>
    public class ElementStressPoints
    {
        public virtual ElementStressPointsData GetDefaultInPlaneStressPoints()
        {
            throw new NotImplementedException("ElementStressPoints::GetDefaultInPlaneStressPoints");
        }

        public virtual ElementStressPointsData GetDefaultThroughThicknessStressPoints()
        {
            throw new NotImplementedException("ElementStressPoints::GetDefaultThroughThicknessStressPoints");
        }

        public virtual ElementStressPointsData GetInPlaneStressPoints(int intRule)
        {
            throw new NotImplementedException("ElementStressPoints::GetInPlaneStressPoints");
        }

        public virtual ElementStressPointsData GetThroughThicknessStressPoints(int intRule)
        {
            throw new NotImplementedException("ElementStressPoints::GetThroughThicknessStressPoints");
        }

        protected ElementStressPointsData GetGaussRule(int intRule)
        {
            var gaussRule = new NumInt.Gauss().Get(intRule);
            int numberOfPoints = gaussRule.NumberOfPoints;
            double[] ai = new double[numberOfPoints];
            double[] h = new double[numberOfPoints];
            for (int i = 0; i < numberOfPoints; i++)
            {
                // Every abscissa is negated, so a Gauss point at +a is returned at -a. The weights
                // are copied unchanged.
                ai[i] = -gaussRule.Abscis[i];
                h[i] = gaussRule.Weight[i];
            }

            return new ElementStressPointsData(numberOfPoints, ai, h);
        }

        protected ElementStressPointsData GetTriangleRule(int intRule)
        {
            // Copies AI, AJ and H from the Hammer rule through the second constructor.
            return new ElementStressPointsData(new NumInt.Hammer().Get(intRule));
        }
    }
}
